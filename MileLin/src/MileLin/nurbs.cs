namespace MileLin
{
    using System;

    /// <summary>
    /// Fills nn with the B-spline basis values of the given order at t, and dd1 with their first
    /// derivatives when dd1 is not null; returns the knot span index.
    /// </summary>
    public class Nurbs
    {
        unsafe internal int dbasis(int order, double t, double[] knots, double[] nn, double[] dd1)
        {
            //nn e dd1 sono i vettori interpretabili delle funzioni (tipo nn[0],nn[1] ecc)
            int i, ii;
            int nkpts = knots.Length;
            bool compute_derivatives = !(dd1 == null); //attiva o disattiva il calcolo delle derivate 

                //Sarebbero i valori dei nn e dd in uscita
                //nn e dd1 vengono riempite con riferimento. Non serve void
            i=0;
            // nn and dd1 must hold at least as many entries as there are knots, since every slot
            // is cleared.
            for (; i < nkpts; i++) nn[i]=0.0;
            if (compute_derivatives)
                for (i=0; i < nkpts; i++) dd1[i]=0.0;

            int ldplus1 = 0;
            fixed(double*basptr = &nn[0], knots_ = knots, ds1ptr_= dd1) //basptr punta agli elementi di nn e ds1ptr_ punta ai dd1. queste due sono i vettori interi in cui sarann oi valori   
                                                                        //knots_ ' la direzione U o V (il vettore nodale)
            {
                // At or past the last usable knot the span is moved back over repeated knots so it
                // ends on a span of nonzero length.
                if (t >= ( knots_[nkpts-order] - 1e-16) ) //rendo ldplus1 l'ultimo intervallo (tranne dopo gli estremi multipli)
                {
                    ldplus1 = nkpts-order-1;
                    for (; knots_[ldplus1] == knots_[ldplus1+1]; ldplus1--)
                        ; /* empty loop */
                }
                else if (t <= knots_[order-1]) //se T cade dentro a [A,A,B,B] ecco che se t=A mette come ldplus1 a 1
                    ldplus1 = order-1;
                else
                {
                    i = order-1;
                    for (; i < nkpts-1; i++)
                        if (t >= knots_[i] &&
                            t < knots_[i+1])
                        {
                            ldplus1 = i;
                            break;
                        }
                }

                // Order one basis: one on the span holding t, zero elsewhere; the loop below
                // raises the order by one each pass.
                nn[ldplus1] = 1.0;

                double*nn_=null;
                double*yy2_=null;
                double*yypk_;
                double*yy_;
                /* compute linear b-spline and its derivative */
                for (i = 2; i <= order; i++)
                {
                    ii = Math.Max(ldplus1-i+1,0);
                    yypk_ = basptr+ii;
                    // Each +8 byte step moves one double forward, so yy_ is the entry after yypk_.
                    yy_ = (double*) ((byte*)yypk_+8);
                    double* knj;
                    double*kni = knots_+ii+i ;
                       knj= knots_+ii;
                      *yypk_ =  (*kni - t) * *yy_/(*kni -  *(double*)((byte*) knj +8) );
                    if (compute_derivatives)
                       { nn_ = ds1ptr_+ii;
                         yy2_ = (double*) ((byte*)nn_+8);
                        *nn_ = -*yy_/(*kni -  *(double*)((byte*) knj +8) );
                         // The second term is skipped when the lower order derivative is zero.
                         if (*yy2_ != 0.0)
                             *nn_ = *nn_ + (*kni - t) * *yy2_/(
                                     *kni - *(double*)((byte*) knj +8) );
                    }
                  ii++;
                  for (; ii < ldplus1; ii++)
                    {
                      yypk_ = (double*) ((byte*)yypk_+8);
                       yy_ = (double*) ((byte*)yy_+8);
                      kni = (double*) ((byte*)kni +8);
                       knj = (double*) ((byte*)knj +8);
                       if (compute_derivatives)
                         {
                           nn_ = (double*)((byte*)nn_+8);
                           yy2_ = (double*)((byte*)yy2_+8);
                          *nn_ = ((t - *knj) * *nn_ + 
                             *yypk_) / 
                            ( *(double*) ((byte*) kni -8)- *knj) + 
                            (-*yy_ + ( *kni - t) * *yy2_)/
                            (*kni - *(double*) ((byte*) knj +8) );
                        }
                          *yypk_ = 
                             (t - *knj) * *yypk_ / 
                             (*(double*) ((byte*) kni -8) - *knj) + 
                          (*kni - t) * *yy_ / (*kni - *(double*) ((byte*) knj +8)) ;
                    }
                  // The last entry of each pass has only the left term, since the entry to its
                  // right is outside the support.
                  yypk_ = (double*) ((byte*)yypk_+8);
                  kni = (double*) ((byte*)kni +8) ;
                   knj = (double*) ((byte*)knj +8);
                  if (compute_derivatives)
                    {
                      nn_ = (double*) ((byte*)nn_+8);
                      *nn_ = (*yypk_ + (t -  *knj) * *nn_) / (
                                      *(double*) ((byte*) kni -8) - *knj);
                    
                    }
                  *yypk_ = (t - *knj) * *yypk_ / (
                              *(double*) ((byte*) kni -8) - *knj);
                } /* for i = 2 to order */
            } /* fixed knots pointer */
            return(ldplus1);
        }
    }
}
