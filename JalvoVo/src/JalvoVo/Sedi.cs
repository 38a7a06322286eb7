/*
 * Keeps a list of candidate Ball entries (possibleSedi) and a second list (AllSedi) that serves as
 * a lookup of known positions, and answers position queries on them by exact coordinate equality.
 * UpdatePossibleBalls is the main pass: it hides candidates whose required neighbouring positions
 * are absent from AllSedi or whose HPila is too high, then lets each visible candidate that has
 * Pila content or is selected hide or suppress nearby candidates. Showing, selecting, locking and
 * height changes are applied by looping over possibleSedi and calling the matching Ball method.
 * UpdatePossibleBalls reads AllSedi, so AllSedi should be filled before that pass.
 */
using GuideLine = JalvoVo;
using GuideBuilder = JalvoVo;
using System.Collections.Generic;

namespace JalvoVo
{
    public class Sedi
    {
        private SediComparer sc;
        
        /// <summary>
        /// Candidate list that every query, show, hide and select operation in this class walks in
        /// index order.
        /// </summary>
        public List<Ball> possibleSedi = new List<Ball>();

        public Sedi()
        {
            possibleSedi.Clear();
            AllSedi.Clear();
            Seditemp.Clear();           
            sc = new SediComparer();
        }

        /// <summary>
        /// Hides every candidate whose ct.X and ct.Y equal X and Y exactly and whose HPila is at
        /// least 0, so duplicates at one spot are all hidden.
        /// </summary>
        void Hide(double X, double Y)
        {
            for (int a = 0; a < possibleSedi.Count;a++ )
            {
                if (possibleSedi[a].ct.X == X && possibleSedi[a].ct.Y == Y && possibleSedi[a].HPila >= 0)
                {
                    possibleSedi[a].Hide();
                }
            }
        }

        public void Add_Sede(Ball sede)
        {
            possibleSedi.Add(sede);
        }
        void Remove_Sede(Ball sede)
        {
            possibleSedi.Remove(sede);
        }
        void Order()
        {
        }
        /// <summary>
        /// Scans a square grid of (2*nrholes+1) squared points centred on X,Y with spacing passo,
        /// and returns true at the first occupied point. For example, nrholes 1, passo 50 and
        /// centre (100,200) checks x in 50,100,150 and y in 150,200,250, which is nine points. A
        /// negative nrholes runs no loop and gives false.
        /// </summary>
        public bool Contains(double X, double Y, int nrholes, int passo)
        {            
            for (int x = -nrholes; x <= nrholes; x++)
            {
                for (int y = -nrholes; y <= nrholes; y++)
                {
                    if (Contains(X + x * passo, Y + y * passo))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks a grid from one step before X,Y to one step past X1,Y1 in steps of passo, so X 0,
        /// X1 100 and passo 50 checks x at -50, 0, 50, 100 and 150. A point counts when a candidate
        /// there has HPila below H.
        /// </summary>
        public bool ContainsRange(double X, double Y, double X1, double Y1, int passo, double H)
        {
            for (double x = X - passo; x <= X1 + passo; x += passo )
            {
                for (double  y = Y - passo; y <= Y1 + passo; y += passo )
                {
                    if (Contains(x, y, H))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same grid walk as the two-step overload, but a point counts only when a candidate there
        /// has HPila below H.
        /// </summary>
        public bool Contains(double X, double Y, int nrholes, int passo, double H)
        {
            for (int x = -nrholes; x <= nrholes; x++)
            {
                for (int y = -nrholes; y <= nrholes; y++)
                {
                    if (Contains(X + x * passo, Y + y * passo, H))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches on exact double equality, so a candidate counts only when its coordinates equal
        /// X and Y bit for bit and its HPila is not negative.
        /// </summary>
        public bool Contains(double X, double Y)
        {
            for (int a = 0; a < possibleSedi.Count; a++)
            {
                if (possibleSedi[a].ct.X == X && possibleSedi[a].ct.Y == Y && possibleSedi[a].HPila >= 0)
                    return true;
            }
            return false;
        }

        public List<Ball> AllSedi = new List<Ball>();
        public List<Ball> Seditemp = new List<Ball>();

        /// <summary>
        /// Searches AllSedi instead of possibleSedi and ignores HPila, so any entry at the exact
        /// spot counts.
        /// </summary>
        public bool ContainsAllSede(double X, double Y)
        {
            for (int a = 0; a < AllSedi.Count; a++)
            {
                if (AllSedi[a].ct.X == X && AllSedi[a].ct.Y == Y)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first AllSedi entry at exactly X,Y, or null when there is none.
        /// </summary>
        public Ball ContainsAllSedeBall(double X, double Y)
        {
            for (int a = 0; a < AllSedi.Count; a++)
            {
                if (AllSedi[a].ct.X == X && AllSedi[a].ct.Y == Y)
                    return AllSedi[a];
            }
            return null;
        }

        /// <summary>
        /// Despite the parameter name, a candidate matches only when its HPila is strictly below
        /// HMin.
        /// </summary>
        public bool Contains(double X, double Y, double HMin)
        {
            for (int a = 0; a < possibleSedi.Count; a++)
            {
                if (possibleSedi[a].ct.X == X && possibleSedi[a].ct.Y == Y && possibleSedi[a].HPila < HMin)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Works by re-showing candidates through ShowAll and does not change any selection flag
        /// itself.
        /// </summary>
        public void UnselectLastSelected()
        {
            ShowAll();
        }

        public void FillAllPilaElementInformation()
        {
            // Only selected candidates with isNMS at or below zero and a non-null Pila get their
            // element information filled.
            foreach (Ball b in possibleSedi)
            {
                if (b.isselected && b.isNMS <= 0 && b.Pila != null)
                    b.FillPilaElementInformation();
            }
        }
        public int CountSelected()
        {
            int countselected = 0;
            for (int a = 0; a < possibleSedi.Count; a++)
            {
                if (possibleSedi[a].isselected) countselected++;
            }
            return countselected;
        }
        public void UpdateLocked()
        {
            foreach (Ball b in possibleSedi)
            {
                // Unlocked seats lose any custom evmerel flag. Locked seats keep theirs.
                if (!b.Locked) b.hascustombreil = false;
            }
        }
        /// <summary>
        /// Only candidates with HPila above 10 are shown again; the others keep their current
        /// visibility.
        /// </summary>
        public void ShowAll()
        {
            for (int a = 0; a < possibleSedi.Count; a++)
            {
                if (possibleSedi[a].HPila > 10)
                    possibleSedi[a].Show();
            }
        }
        /// <summary>
        /// Passes the same dist to every candidate's SetHeightDelta.
        /// </summary>
        public void MoveToDist(double dist)
        {
            for (int a = 0; a < possibleSedi.Count; a++)
                possibleSedi[a].SetHeightDelta(dist);
        }
        public void UpdatePossibleBalls()
        {
            double DistCO = 0;
            // gg picks one axis for the neighbour offsets: {1,0} means along X and {0,1} means
            // along Y. Only the first candidate's Mrotated16[6] decides it for the whole pass.
            // With an empty list it stays {0,0}, but the loop below then does nothing.
            int[] gg = new int[2];
            if (possibleSedi.Count > 0)
            {
                if (System.Math.Abs(possibleSedi[0].LoH.Mrotated16[6]) < .99)
                    gg[0] = 1;
                else
                    gg[1] = 1;
            }

            // Candidates are handled in list order. A candidate hidden earlier in this loop fails
            // isVisible when its own turn comes, so it does not hide others. Reordering
            // possibleSedi can therefore change the result.
            for (int a = 0; a < possibleSedi.Count; a++)
            {
                // A vertical size 16 candidate is hidden when its rounded HPila exceeds 70, or
                // when AllSedi lacks either position 50 away on both sides along the gg axis.
                if (possibleSedi[a].LoH.Vertical && possibleSedi[a].sizeInSede.Size == 16 )
                {
                    if (System.Math.Round(possibleSedi[a].HPila,2) > 70 )
                    {
                        possibleSedi[a].Hide();
                        continue;
                    }
                    if (!ContainsAllSede(possibleSedi[a].ct.X + gg[0] * 50, possibleSedi[a].ct.Y + gg[1] * 50)
                        || !ContainsAllSede(possibleSedi[a].ct.X - gg[0] * 50, possibleSedi[a].ct.Y - gg[1] * 50))
                    {
                        possibleSedi[a].Hide();
                        continue;
                    }

                }
                else
                    if (possibleSedi[a].LoH.Vertical && possibleSedi[a].sizeInSede.Size == 24)
                    {
                        if (System.Math.Round(possibleSedi[a].HPila, 2) > 100)
                        {
                            possibleSedi[a].Hide();
                            continue;
                        }
                        if (!ContainsAllSede(possibleSedi[a].ct.X + 50, possibleSedi[a].ct.Y + 50)
                        || !ContainsAllSede(possibleSedi[a].ct.X + 50, possibleSedi[a].ct.Y - 50)
                        || !ContainsAllSede(possibleSedi[a].ct.X - 50, possibleSedi[a].ct.Y + 50)
                        || !ContainsAllSede(possibleSedi[a].ct.X - 50, possibleSedi[a].ct.Y - 50))
                        {
                            possibleSedi[a].Hide();
                            continue;
                        }
                    }                
                    else
                        if (possibleSedi[a].sizeInSede.Size == 24  )
                        {
                            if (!ContainsAllSede(possibleSedi[a].ct.X + 50, possibleSedi[a].ct.Y)
                                || !ContainsAllSede(possibleSedi[a].ct.X - 50, possibleSedi[a].ct.Y))
                            {
                                if (!ContainsAllSede(possibleSedi[a].ct.X, possibleSedi[a].ct.Y + 50)
                                    || !ContainsAllSede(possibleSedi[a].ct.X, possibleSedi[a].ct.Y - 50))
                                {
                                    possibleSedi[a].Hide();
                                    continue;
                                }
                                else
                                    possibleSedi[a].rotated = true;
                            }

                        }
                        else
                            if (possibleSedi[a].sizeInSede.Size == 30 )
                            {
                                if (!ContainsAllSede(possibleSedi[a].ct.X + 50, possibleSedi[a].ct.Y + 50)
                                || !ContainsAllSede(possibleSedi[a].ct.X + 50, possibleSedi[a].ct.Y - 50))
                                {
                                    possibleSedi[a].Hide();
                                    continue;
                                }
                                if (!ContainsAllSede(possibleSedi[a].ct.X - 50, possibleSedi[a].ct.Y + 50)
                                || !ContainsAllSede(possibleSedi[a].ct.X - 50, possibleSedi[a].ct.Y - 50))
                                {
                                    possibleSedi[a].Hide();
                                    continue;
                                }
                            }
                
                // The reach is the larger BodyD of the candidate's own size and its parent cube's
                // current size. It is kept squared so the distance test below needs no square
                // root. For example, BodyD 60 against 40 gives DistCO 3600.
                double maybeneed = (possibleSedi[a].sizeInSede.BodyD > possibleSedi[a].LoH.parentCube.CurSize.BodyD?possibleSedi[a].sizeInSede.BodyD:possibleSedi[a].LoH.parentCube.CurSize.BodyD)  ;

                DistCO = System.Math.Pow(maybeneed, 2);
                
                    // Size 12 on a Euro cube uses at least 78, so a parent BodyD of 50 gives 78
                    // squared, which is 6084.
                    if (possibleSedi[a].sizeInSede.Size == 12  && possibleSedi[a].LoH.parentCube.Type == GuideBuilder.Cube.CubeType.Euro)
                        DistCO = System.Math.Pow(78 > possibleSedi[a].LoH.parentCube.CurSize.BodyD ? 78 : possibleSedi[a].LoH.parentCube.CurSize.BodyD, 2);

                    if (  (possibleSedi[a].Pila != null && possibleSedi[a].Pila.Count != 0) || possibleSedi[a].isselected)
                    {
                        if (possibleSedi[a].isVisible())
                        {
                        for (int b = 0; b < possibleSedi.Count; b++)
                        {
                           
                                // Compares squared distance with DistCO. For example, a at (0,0)
                                // and b at (40,30) gives 1600+900=2500, which is within 3600.
                                if (a != b && System.Math.Pow(possibleSedi[a].ct.X - possibleSedi[b].ct.X, 2) + System.Math.Pow(possibleSedi[a].ct.Y - possibleSedi[b].ct.Y, 2) <= DistCO)
                                {
                                    // A neighbour of size 12 or more is always hidden. A smaller
                                    // one with HPila below 3 is left alone. If its HPila is above
                                    // 3 and it is selected, it is marked suppressed, unless a
                                    // itself is suppressed. Otherwise it is hidden, and that
                                    // includes an HPila of exactly 3.
                                    if (possibleSedi[b].sizeInSede.Size < 12)
                                    {
                                        if (!(possibleSedi[b].HPila < 3)  )
                                        {
                                            if (possibleSedi[b].HPila > 3 && possibleSedi[b].isselected)
                                            {
                                                if (!possibleSedi[a].isSuppressed)
                                                    possibleSedi[b].isSuppressed = true;
                                            }
                                            else
                                                possibleSedi[b].Hide();
                                        }
                                    }
                                    else
                                        possibleSedi[b].Hide();
                                }
                        }



                        // A vertical size 16 candidate also clears six spots: ±100 along the gg
                        // axis, and each of those shifted ±50 on the other axis. With gg {1,0} and
                        // centre (0,0), these are (±100,0), (100,±50) and (-100,±50).
                        if (possibleSedi[a].LoH.Vertical && possibleSedi[a].sizeInSede.Size == 16 )
                        {
                            
                                Hide(possibleSedi[a].ct.X + gg[0] * 100, possibleSedi[a].ct.Y + gg[1] * 100);
                                Hide(possibleSedi[a].ct.X - gg[0] * 100, possibleSedi[a].ct.Y - gg[1] * 100);

                                Hide(possibleSedi[a].ct.X + gg[0] * 100 + gg[1] * 50, possibleSedi[a].ct.Y + gg[1] * 100 + gg[0] * 50);
                                Hide(possibleSedi[a].ct.X + gg[0] * 100 - gg[1] * 50, possibleSedi[a].ct.Y + gg[1] * 100 - gg[0] * 50);

                                Hide(possibleSedi[a].ct.X - gg[0] * 100 + gg[1] * 50, possibleSedi[a].ct.Y - gg[1] * 100 + gg[0] * 50);
                                Hide(possibleSedi[a].ct.X - gg[0] * 100 - gg[1] * 50, possibleSedi[a].ct.Y - gg[1] * 100 - gg[0] * 50);
                            
                        }
                        }
                    }


                
            }

        }

        /// <summary>
        /// Selects every candidate whose coordinates exactly equal Center, so duplicates at that
        /// spot are all selected.
        /// </summary>
        public void SelectPosition(GuideLine.Point2d Center)
        {
            for (int a = 0; a < possibleSedi.Count; a++)
            {
                if (possibleSedi[a].ct.X == Center.X && possibleSedi[a].ct.Y == Center.Y)
                {
                    possibleSedi[a].Select();
                }
            }
            Order();
        }
    }
}
