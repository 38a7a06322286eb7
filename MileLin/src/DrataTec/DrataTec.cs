/*
 * Parses the records of a STEP-style text into a linked object graph. Each constructor takes the
 * shared array StepL and either a record string or an index into it, splits fields with
 * GM.CampiFunzione, and turns each reference into an index. If the slot at that index still holds
 * a string, the constructor parses it and writes the new object back into the slot; otherwise it
 * casts the object already stored there. Writing back lets every later reference share one
 * instance and parses each record once, so the same array must be passed through a whole read.
 * Curves and surfaces are dispatched through StepAssembly2.LeggiCurva and LeggiSuperficie, and
 * complex records that list several entities are walked piece by piece.
 */
namespace DrataTec
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using MileLin;

	public class Macro2
	{
		/// <summary>
		/// Filled only by a GLOBAL_UNIT_ASSIGNED_CONTEXT part whose first field is not '$', taking
		/// exactly the first three references in order; otherwise the entries stay null.
		/// </summary>
		public Macro3[] U = new Macro3[3];
		public string name;
		public string type;

		/// <summary>
		/// Consumes the parts of a complex record one at a time. The part runs from the start of S
		/// to its first ')', which is extended by one when another ')' follows at once, so a part
		/// closing a nested list stays whole. The text before the first '(' picks the case, and the
		/// method then recurses on the remainder. Example: for "A(x)B((#1,#2,#3))" the first pass
		/// takes "A(x)"; the second pass reaches the ')' after #3, sees a second ')', and takes the
		/// whole of B. Unknown names are skipped, and the recursion ends once no '(' or ')'
		/// remains.
		/// </summary>
		private void LeggiMacro2(StepAssembly2 SA, object[] StepL, string S)
		{
			if (!S.Contains(")") || !S.Contains("("))
				return;

			int Fine = S.IndexOf(')') + 1;

			if (S.Length > Fine && S[Fine] == ')')
				Fine++;

			List<string> campi;
			int N;
			string tp = S.Substring(0, S.IndexOf('(')).Trim();
			// The part keeps its own name, which CampiFunzione is given together with the
			// arguments.
			string Str = S.Substring(0, Fine);

			campi = GM.CampiFunzione(Str);
			switch (tp)
			{
			case "GLOBAL_UNCERTAINTY_ASSIGNED_CONTEXT":
				break;

			case "GLOBAL_UNIT_ASSIGNED_CONTEXT":
				// A '$' field marks an unset value, and in that case all three units stay null.
				if (!campi[0].Contains("$"))
				{
					// The first field is itself a parenthesised list of unit references, so it is
					// split again.
					campi = GM.CampiFunzione(campi[0]);
					for (int i = 0; i < 3; ++i)
					{
						N = GM.NumeroRiga(campi[i]);
						if (StepL[N] is string)
						{
							U[i] = new Macro3(SA, StepL, (string)StepL[N]);
							StepL[N] = U[i];
						}
						else
							U[i] = (Macro3)StepL[N];
					}
				}
				break;

			case "REPRESENTATION_CONTEXT":
				this.name = campi[0];
				this.type = campi[1];
				break;
			}

			// The recursion is one level deep per part, so a record with many parts nests
			// correspondingly deep.
			S = S.Substring(Fine);
			this.LeggiMacro2(SA, StepL, S);
		}

		public Macro2(StepAssembly2 SA, object[] StepL, string S)
		{
			// The record must be wrapped in one pair of parentheses, because the first and last
			// characters are dropped. The loop then collapses ") " repeatedly, since one Replace
			// turns ")  " only into ") ". Removing those spaces makes each part begin right after
			// Fine.
			S = S.Trim().Trim(new char[] { ';' });
			S = S.Substring(1, S.Length - 2);
			while (S.Contains(") "))
				S = S.Replace(") ", ")");

			this.LeggiMacro2(SA, StepL, S);
		}
	}

	public class ITEM_DEFINED_TRANSFORMATION
	{
		public AXIS2_PLACEMENT_3D AXIS2_PLACEMENT_3D1;

		public AXIS2_PLACEMENT_3D AXIS2_PLACEMENT_3D2;
		// #67=ITEM_DEFINED_TRANSFORMATION('NONE','C0',#68,#69);

		public ITEM_DEFINED_TRANSFORMATION(object[] StepL, string S)
		{
			// Fields 0 and 1 are not kept; fields 2 and 3 are the two placements.
			List<string> campi = GM.CampiFunzione(S);

			int N = GM.NumeroRiga(campi[2]);
			if (StepL[N] is string)
			{
				// The placement constructor is given the index, not the text, and reads StepL[N]
				// itself. It must therefore run before the slot is overwritten.
				this.AXIS2_PLACEMENT_3D1 = new AXIS2_PLACEMENT_3D(StepL, N);
				StepL[N] = this.AXIS2_PLACEMENT_3D1;
			}
			else
				this.AXIS2_PLACEMENT_3D1 = (AXIS2_PLACEMENT_3D)StepL[N];

			N = GM.NumeroRiga(campi[3]);
			if (StepL[N] is string)
			{
				this.AXIS2_PLACEMENT_3D2 = new AXIS2_PLACEMENT_3D(StepL, N);
				StepL[N] = this.AXIS2_PLACEMENT_3D2;
			}
			else
				this.AXIS2_PLACEMENT_3D2 = (AXIS2_PLACEMENT_3D)StepL[N];
		}
	}

	// #4170=NEXT_ASSEMBLY_USAGE_OCCURRENCE('R-0340315f-1660-11e1-a36d-14fea199e4f6','7af80-falso-ruotore-abs-m-d15-(dn17-70)','',#4156,#4129,$);
	public class NEXT_ASSEMBLY_USAGE_OCCURRENCE
	{
		public PRODUCT_DEFINITION PARENT_PRODUCT_DEFINITION;

		public PRODUCT_DEFINITION PRODUCT_DEFINITION;

		public int L = -1;

		public string ID;
		public string Name;

		/// <summary>
		/// L_ is stored as given. Field 3 is read as the parent definition and field 4 as the
		/// child; the optional field 5 is ignored.
		/// </summary>
		public NEXT_ASSEMBLY_USAGE_OCCURRENCE(StepAssembly2 SA, object[] StepL, string S, int L_)
		{
			this.L = L_;
			List<string> campi = GM.CampiFunzione(S);

			this.ID = campi[0];
			// Takes the second field as the name, or the third when the second is empty (as this
			// project's own writer puts it); the description is not kept otherwise.
			this.Name = campi[1].Length > 0 ? campi[1] : campi[2];
			int N = GM.NumeroRiga(campi[3]);
			if (StepL[N] is string)
			{
				this.PARENT_PRODUCT_DEFINITION = new PRODUCT_DEFINITION(StepL, (string)StepL[N]);
				StepL[N] = this.PARENT_PRODUCT_DEFINITION;
			}
			else
				this.PARENT_PRODUCT_DEFINITION = (PRODUCT_DEFINITION)StepL[N];

			N = GM.NumeroRiga(campi[4]);
			if (StepL[N] is string)
			{
				this.PRODUCT_DEFINITION = new PRODUCT_DEFINITION(StepL, (string)StepL[N]);
				StepL[N] = this.PRODUCT_DEFINITION;
			}
			else
				this.PRODUCT_DEFINITION = (PRODUCT_DEFINITION)StepL[N];
		}
	}

	public class Macro1
	{
		public REPRESENTATION_RELATIONSHIP REPRESENTATION_RELATIONSHIP;

		public REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION;

		/// <summary>
		/// Walks the parts like LeggiMacro2, except that Fine is never extended past a second ')',
		/// and only the two relationship names are recognised. Every other part is skipped.
		/// </summary>
		private void LeggiMacro1(StepAssembly2 SA, object[] StepL, string S)
		{
			if (!S.Contains(")") || !S.Contains("("))
				return;

			int Fine = S.IndexOf(')') + 1;
			string Str;

			string tp = S.Substring(0, S.IndexOf('(')).Trim();
			switch (tp)
			{
			case "REPRESENTATION_RELATIONSHIP":
				Str = S.Substring(0, Fine);
				this.REPRESENTATION_RELATIONSHIP = new REPRESENTATION_RELATIONSHIP(SA, StepL, Str);
				break;
			case "REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION":
				Str = S.Substring(0, Fine);
				this.REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION = new REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION(StepL, Str);
				break;
			}

			S = S.Substring(Fine);
			this.LeggiMacro1(SA, StepL, S);
		}

		public Macro1(StepAssembly2 SA, object[] StepL, string S)
		{
			S = S.Trim().Trim(new char[] { ';' });
			// Drops the outer parentheses. Unlike Macro2, spaces between parts are kept; the name
			// is trimmed, so leading blanks do not prevent a case from matching.
			S = S.Substring(1, S.Length - 2);
			this.LeggiMacro1(SA, StepL, S);
		}
	}

	public class CONTEXT_DEPENDENT_SHAPE_REPRESENTATION
	{
		public int nr;

		public PRODUCT_DEFINITION_SHAPE PRODUCT_DEFINITION_SHAPE;

		public Macro1 Macro1;

		/// <summary>
		/// Adds itself to SA.CONTEXT_DEPENDENT_SHAPE_REPRESENTATIONL before any field is read. The
		/// slot at nr must still hold the record string at this point, because it is cast to
		/// string.
		/// </summary>
		public CONTEXT_DEPENDENT_SHAPE_REPRESENTATION(StepAssembly2 SA, object[] StepL, int nr_)
		{
			this.nr = nr_;

			// #923=CONTEXT_DEPENDENT_SHAPE_REPRESENTATION(REPRESENTATION_RELATIONSHIP('','',#906,#271),#922);
			SA.CONTEXT_DEPENDENT_SHAPE_REPRESENTATIONL.Add(this);

			List<string> campi = GM.CampiFunzione((string)StepL[this.nr]);

			int N;
			// As in the example record, field 0 refers to the complex record that Macro1 walks;
			// field 1 is the product definition shape.
			N = GM.NumeroRiga(campi[0]);
			if (StepL[N] is string)
			{
				this.Macro1 = new Macro1(SA, StepL, (string)StepL[N]);
				StepL[N] = this.Macro1;
			}
			else
				this.Macro1 = (Macro1)StepL[N];

			N = GM.NumeroRiga(campi[1]);
			if (StepL[N] is string)
			{
				this.PRODUCT_DEFINITION_SHAPE = new PRODUCT_DEFINITION_SHAPE(SA, StepL, N);
				StepL[N] = this.PRODUCT_DEFINITION_SHAPE;
			}
			else
				this.PRODUCT_DEFINITION_SHAPE = (PRODUCT_DEFINITION_SHAPE)StepL[N];
		}
	}

	public class DIRECTION
	{
		public double[] Direction;
		// #278=DIRECTION('',(0.05081109417,0.650702137434596,0.757458828393711));
		// #435=DIRECTION('',(0.,0.,1.));

		public DIRECTION(double x, double y, double z)
		{
			this.Direction = new double[] { x, y, z };
		}

		/// <summary>
		/// Field 1 is the coordinate list. The result is passed through MELNOTORMath.Vec3Unitize,
		/// whereas the (x, y, z) constructor keeps its values untouched.
		/// </summary>
		public DIRECTION(string S)
		{
			List<string> campi = GM.CampiFunzione(S);
			List<string> campi2 = GM.CampiFunzione(campi[1]);
			this.Direction = GM.DoubleArray3(campi2);
			MELNOTORMath.Vec3Unitize(this.Direction);
		}
	}

	public class AXIS2_PLACEMENT_3D
	{
		public int nr;

		public double[] Direction1
		{
			get { return this.DIRECTION1.Direction; }
		}

		public double[] Direction2
		{
			get { return this.DIRECTION2.Direction; }
		}

		public CARTESIAN_POINT CARTESIAN_POINT;

		public DIRECTION DIRECTION1;

		public DIRECTION DIRECTION2;

		public double[] punto
		{
			get { return this.CARTESIAN_POINT.point; }
		}

		/// <summary>
		/// Reads its own record from StepL[nr], so callers pass the index while the slot still
		/// holds the string. Field 1 is the location, field 2 the axis and field 3 the reference
		/// direction.
		/// </summary>
		public AXIS2_PLACEMENT_3D(object[] StepL, int nr_)
		{
			this.nr = nr_;
			// #62=AXIS2_PLACEMENT_3D('',#63,#64,#65);
			List<string> campi = GM.CampiFunzione((string)StepL[this.nr]);
			int N;
			N = GM.NumeroRiga(campi[1]);
			if (StepL[N] is string)
			{
				this.CARTESIAN_POINT = new CARTESIAN_POINT((string)StepL[N]);
				StepL[N] = this.CARTESIAN_POINT;
			}
			else
				this.CARTESIAN_POINT = (CARTESIAN_POINT)StepL[N];

			N = GM.NumeroRiga(campi[2]);
			// A negative index leaves DIRECTION1 null. Direction1 reads it without a check, so
			// callers must test the field before using the property.
			if (N < 0)
				this.DIRECTION1 = null;
			else if (StepL[N] is string)
			{
				this.DIRECTION1 = new DIRECTION((string)StepL[N]);
				StepL[N] = this.DIRECTION1;
			}
			else
				this.DIRECTION1 = (DIRECTION)StepL[N];

			// With only three fields, DIRECTION2 stays null and the Direction2 getter cannot be
			// used.
			if (campi.Count < 4)
				return;

			N = GM.NumeroRiga(campi[3]);
			if (N < 0)
				this.DIRECTION2 = null;
			else if (StepL[N] is string)
			{
				this.DIRECTION2 = new DIRECTION((string)StepL[N]);
				StepL[N] = this.DIRECTION2;
			}
			else
				this.DIRECTION2 = (DIRECTION)StepL[N];
		}
	}

	public class AXIS1_PLACEMENT
	{
		public CARTESIAN_POINT CARTESIAN_POINT;

		public DIRECTION DIRECTION;

		public double[] Direction
		{
			get { return this.DIRECTION.Direction; }
		}

		public double[] punto
		{
			get { return this.CARTESIAN_POINT.point; }
		}

		/// <summary>
		/// Unlike AXIS2_PLACEMENT_3D, neither reference is checked for a negative index here.
		/// </summary>
		public AXIS1_PLACEMENT(object[] StepL, string S)
		{
			List<string> campi = GM.CampiFunzione(S);
			int N;
			N = GM.NumeroRiga(campi[1]);
			if (StepL[N] is string)
			{
				this.CARTESIAN_POINT = new CARTESIAN_POINT((string)StepL[N]);
				StepL[N] = this.CARTESIAN_POINT;
			}
			else
				this.CARTESIAN_POINT = (CARTESIAN_POINT) StepL[N];

			N = GM.NumeroRiga(campi[2]);
			if (StepL[N] is string)
			{
				this.DIRECTION = new DIRECTION((string)StepL[N]);
				StepL[N] = this.DIRECTION;
			}
			else
				this.DIRECTION = (DIRECTION) StepL[N];
		}
	}

	/// <summary>
	/// Common base type, so that the StepL slots and the SC fields can hold any kind of curve.
	/// </summary>
	public class STEP_CURVE
	{
		public float[] rgb;
		public MELNOTORCurve Curve;

		public STEP_CURVE()
		{
		}
	}

	public class LINE : STEP_CURVE
	{
		public CARTESIAN_POINT CARTESIAN_POINT;

		public VECTOR VECTOR;

		/// <summary>
		/// Field 1 is the point on the line; field 2 is the VECTOR that gives its direction and
		/// magnitude.
		/// </summary>
		public LINE(object[] StepL, string S)
		{
			List<string> campi = GM.CampiFunzione(S);
			int N;
			N = GM.NumeroRiga(campi[1]);
			if (StepL[N] is string)
			{
				this.CARTESIAN_POINT = new CARTESIAN_POINT((string)StepL[N]);
				StepL[N] = this.CARTESIAN_POINT;
			}
			else
				this.CARTESIAN_POINT = (CARTESIAN_POINT)StepL[N];

			N = GM.NumeroRiga(campi[2]);
			if (StepL[N] is string)
			{
				this.VECTOR = new VECTOR(StepL, (string)StepL[N]);
				StepL[N] = this.VECTOR;
			}
			else
				this.VECTOR = (VECTOR)StepL[N];
		}
	}

	public class CONIC : STEP_CURVE
	{
		public AXIS2_PLACEMENT_3D AXIS2_PLACEMENT_3D;

		public double R1, R2;
		// #25=CIRCLE('',#26,0.424999999999999);
		// #15=ELLIPSE('',#16,0.449999999999999,0.319999999999999);

		public CONIC(object[] StepL, string S)
		{
			List<string> campi = GM.CampiFunzione(S);
			// A three-field record is a circle, so its single radius goes into both R1 and R2:
			// CIRCLE('',#26,0.425) gives R1 = R2 = 0.425. ELLIPSE('',#16,0.45,0.32) gives R1 =
			// 0.45 and R2 = 0.32.
			if (campi.Count == 3)
				this.R1 = this.R2 = GM.Double(campi[2]);
			else
			{
				this.R1 = GM.Double(campi[2]);
				this.R2 = GM.Double(campi[3]);
			}
			int N = GM.NumeroRiga(campi[1]);
			if (StepL[N] is string)
			{
				this.AXIS2_PLACEMENT_3D = new AXIS2_PLACEMENT_3D(StepL, N);
				StepL[N] = this.AXIS2_PLACEMENT_3D;
			}
			else
				this.AXIS2_PLACEMENT_3D = (AXIS2_PLACEMENT_3D) StepL[N];
		}
	}

	internal class CIRCLE : CONIC
	{
		public CIRCLE(object[] StepL, string S) : base(StepL, S) {}
	}

	internal class ELLIPSE : CONIC
	{
		public ELLIPSE(object[] StepL, string S) : base(StepL, S) {}
	}

	public class B_SPLINE_CURVE_WITH_KNOTS : STEP_CURVE
	{
		//#8=B_SPLINE_CURVE_WITH_KNOTS('',3,(#9,#10,#11,#12,#13,#14),.U.,.F.,.U.,(4,2,2,2,2,4),(-1.,0.,0.25,0.5,0.75,1.),.UNSPECIFIED.);
		public bool isClosed;

		public int grado;

		public CARTESIAN_POINT[] CARTESIAN_POINTs;

		public int[] multiplicicy;

		public double[] knot;

		// #958=(RATIONAL_B_SPLINE_CURVE((1.,1.,-1.))B_SPLINE_CURVE(2,(#673,#667,#665,#666,#668),.UNSPECIFIED.,.F.,.F.)B_SPLINE_CURVE_WITH_KNOTS((3,3),(28.0346705661894,19.9824997530475),.UNSPECIFIED.)CURVE()GEOMETRIC_REPRESENTATION_ITEM()RATIONAL_B_SPLINE_CURVE_WITH_KNOTS((1.,1.,-1.))REPRESENTATION_ITEM('NONE')QUASI_UNIFORM_CURVE());

		public double[] rationalVals;

		/// <summary>
		/// Used by BOUNDED_CURVE, which fills the fields directly.
		/// </summary>
		public B_SPLINE_CURVE_WITH_KNOTS()
		{ }

		public B_SPLINE_CURVE_WITH_KNOTS(object[] StepL, string S)
		{
			List<string> campi = GM.CampiFunzione(S);

			int N;
			List<string> campi2;
			int lun = 1;
			// Each record read here has a leading name field that shifts every index by one;
			// multiplicities and knots are read from fields 6 and 7 only in this case.
			if (S.Contains("B_SPLINE_CURVE_WITH_KNOTS"))
			{
				lun = 1;
				this.multiplicicy = GM.IntegerArray(GM.CampiFunzione(campi[6]));
				this.knot = GM.DoubleArray(GM.CampiFunzione(campi[7]));
			}
			else
				if (S.Contains("QUASI_UNIFORM_CURVE"))
					lun = 1;

			// Trace of the example record: field 1 = 3 gives the degree, field 2 holds six point
			// references, field 4 = ".F." makes the curve open, and fields 6 and 7 hold
			// (4,2,2,2,2,4) and the six knots.
			this.isClosed = campi[3 + lun] == ".T.";
			this.grado = Convert.ToInt32(campi[0 + lun]);
			campi2 = GM.CampiFunzione(campi[1 + lun]);
			this.CARTESIAN_POINTs = new CARTESIAN_POINT[campi2.Count];
			for (int i = 0; i < campi2.Count; ++i)
			{
				N = GM.NumeroRiga(campi2[i]);
				if (StepL[N] is string)
				{
					this.CARTESIAN_POINTs[i] = new CARTESIAN_POINT((string)StepL[N]);
					StepL[N] = this.CARTESIAN_POINTs[i];
				}
				else
					this.CARTESIAN_POINTs[i] = (CARTESIAN_POINT)StepL[N];
			}
		}
	}

	public class EDGE_CURVE
	{
		public STEP_CURVE SC;

		public VERTEX_POINT VERTEX_POINT1;

		public VERTEX_POINT VERTEX_POINT2;

		public bool versoE;

		public MELNOTORCurve Curve;

		public EDGE_CURVE(StepAssembly2 SA)
		{
			SA.EDGE_CURVEL.Add(this);
		}

		/// <summary>
		/// Adds itself to SA.EDGE_CURVEL before parsing. Field 1 is the start vertex, field 2 the
		/// end vertex, field 3 the curve and field 4 the sense flag.
		/// </summary>
		public EDGE_CURVE(StepAssembly2 SA, object[] StepL, string S)
		{
			SA.EDGE_CURVEL.Add(this);

			List<string> campi = GM.CampiFunzione(S);
			int N;
			N = GM.NumeroRiga(campi[1]);
			if (StepL[N] is string)
			{
				this.VERTEX_POINT1 = new VERTEX_POINT(StepL, (string)StepL[N]);
				StepL[N] = this.VERTEX_POINT1;
			}
			else
				this.VERTEX_POINT1 = (VERTEX_POINT)StepL[N];

			// When both ends refer to the same record, as on a closed edge, the second end reuses
			// the first object without another lookup.
			int N0 = N;
			N = GM.NumeroRiga(campi[2]);
			if (N0 != N)
			{
				if (StepL[N] is string)
				{
					this.VERTEX_POINT2 = new VERTEX_POINT(StepL, (string)StepL[N]);
					StepL[N] = this.VERTEX_POINT2;
				}
				else
					this.VERTEX_POINT2 = (VERTEX_POINT) StepL[N];
			}
			else
				this.VERTEX_POINT2 = this.VERTEX_POINT1;

			N = GM.NumeroRiga(campi[3]);
			// An index of 0 skips the curve, and SC then stays null.
			if (N != 0)
			{
				if (StepL[N] is string)
				{
					this.SC = SA.LeggiCurva((string)StepL[N]);
					StepL[N] = this.SC;
				}
				else
					this.SC = (STEP_CURVE)StepL[N];
			}
			// Any value other than ".F.", for example ".T." or ".U.", counts as same sense.
			this.versoE = campi[4].Trim() != ".F.";
		}
//		#36=EDGE_CURVE('',#37,#38,#39,.T.);
	}

	public class TRIMMED_CURVE : STEP_CURVE
	{
		public STEP_CURVE SC;

		public double p1, p2;

		public CARTESIAN_POINT P1;

		public CARTESIAN_POINT P2;

		/// <summary>
		/// Checks whether two trimmed curves share their end points in either order, using a
		/// tolerance of 0.0001. If the two P1 points match, only the two P2 points are compared.
		/// Otherwise, a.P1 must match this.P2 and a.P2 must match this.P1. All four points must be
		/// set, which happens only when both ends were trimmed by a point reference rather than a
		/// parameter.
		/// </summary>
		public bool EqualsTo(TRIMMED_CURVE a)
		{
			if (MELNOTORMath.Vec3Distance(a.P1.point, this.P1.point) > 0.0001)
			{
				if (MELNOTORMath.Vec3Distance(a.P1.point, this.P2.point) > 0.0001)
					return false;

				if (MELNOTORMath.Vec3Distance(a.P2.point, this.P1.point) < 0.0001)
					return true;

				return false;
			}

			if (MELNOTORMath.Vec3Distance(a.P2.point, this.P2.point) < 0.0001)
				return true;

			return false;
		}

//#771=TRIMMED_CURVE('',#818,#819,(#820),(#821),.T.,.U.);
//#770=TRIMMED_CURVE('',#802,#803,(#804),(#805),.T.,.U.);
//#715=TRIMMED_CURVE('',#707,#714,(PARAMETER_VALUE(511.794014020784)),(PARAMETER_VALUE(513.072999602197)),.T.,.PARAMETER.);
//#2100=TRIMMED_CURVE('',#2062,#2099,(PARAMETER_VALUE(-0.0494604260541668)),(PARAMETER_VALUE(8.79855720991498)),.T.,.PARAMETER.);

		private void LeggiP(string S, object[] StepL, ref CARTESIAN_POINT P, ref double p)
		{
			int Punto;

			if (S.Contains("PARAMETER_VALUE"))
			{
				if (S.Contains(",") && S.Contains("#"))
				{
//#535=TRIMMED_CURVE('',#537,#541,(#17,#18,#19),(#20,#21,#22),.T.,.UNSPECIFIED.);
					string[] cs = S.Split(new char[] { ',' });
					Punto = 0;
					foreach (string c in cs)
					{
						if (c.Contains("#"))
						{
							string s = c.Trim().TrimStart(new char[] { '(' });
							Punto = Convert.ToInt32(s.TrimEnd(new char[] { ')' }).Replace("#", ""));
							break;
						}
					}
				}
				else
				{
					// Parsed with the invariant culture, so '.' is always the decimal separator.
					p = Convert.ToDouble(S.Replace("PARAMETER_VALUE", "").Trim().TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' }), CultureInfo.InvariantCulture);
					return;
				}
			}
			else
				if (S.Contains("#"))
				{
					string s = S.Trim().TrimStart(new char[] { '(' });
					Punto = Convert.ToInt32(s.TrimEnd(new char[] { ')' }).Replace("#", ""));
				}
				else
				{
					p = GM.Double(S.Trim().TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' }));
					return;
				}

			if (StepL[Punto] is string)
			{
				P = new CARTESIAN_POINT((string)StepL[Punto]);
				StepL[Punto] = P;
			}
			else
				P = (CARTESIAN_POINT)StepL[Punto];
		}

		/// <summary>
		/// Field 1 is the basis curve. It is dispatched on the entity name, which is the text
		/// before its first '('. Fields 2 and 3 are the two trims.
		/// </summary>
		public TRIMMED_CURVE(StepAssembly2 SA, object[] StepL, string S)
		{
			List<string> campi = GM.CampiFunzione(S);
			int N = GM.NumeroRiga(campi[1]);
			if (StepL[N] is string)
			{
				string s = (string)StepL[N];
				this.SC = SA.LeggiCurva(s.Split(new char[] { '(' })[0].Trim(), s);
				StepL[N] = this.SC;
			}
			else
				this.SC = (STEP_CURVE)StepL[N];

			this.LeggiP(campi[2], StepL, ref this.P1, ref this.p1);
			this.LeggiP(campi[3], StepL, ref this.P2, ref this.p2);
		}
	}

	public class SURFACE_CURVE : STEP_CURVE
	{
		public STEP_CURVE SC;

		/// <summary>
		/// Only field 1, the 3D curve, is read; the curve list and the representation flag that
		/// follow are not used.
		/// </summary>
		public SURFACE_CURVE(StepAssembly2 SA, object[] StepL, string S)
		{
			List<string> campi = GM.CampiFunzione(S);
			int N = GM.NumeroRiga(campi[1]);
			if (StepL[N] is string)
			{
				string s = (string)StepL[N];
				this.SC = SA.LeggiCurva(s.Split(new char[] { '(' })[0].Trim(), s);
				StepL[N] = this.SC;
			}
			else
				this.SC = (STEP_CURVE)StepL[N];
		}
	}

	public class BOUNDED_CURVE : STEP_CURVE
	{
		public STEP_CURVE SC;

		/// <summary>
		/// Handles complex curve records by searching for part names in S. The first occurrence of
		/// B_SPLINE_CURVE takes priority, and control returns as soon as that branch is done. When
		/// neither name occurs, SC stays null.
		/// </summary>
		public BOUNDED_CURVE(StepAssembly2 SA, object[] StepL, string S)
		{
			int k;
			k = S.IndexOf("B_SPLINE_CURVE");
			if (k >= 0)
			{
				// #645=B_SPLINE_CURVE_WITH_KNOTS('',3,(#681,#700,#710,#713,#714,#719),.U.,.F.,.U.,(4,2,2,2,2,4),(-1.,0.,0.25,0.5,0.75,1.),.UNSPECIFIED.);
				string S1;
				this.SC = new B_SPLINE_CURVE_WITH_KNOTS();
				B_SPLINE_CURVE_WITH_KNOTS SC = (B_SPLINE_CURVE_WITH_KNOTS)this.SC;

				// These parts carry no name field, so each index is one lower than in
				// B_SPLINE_CURVE_WITH_KNOTS(StepL, S). For
				// B_SPLINE_CURVE(2,(#673,#667,#665,#666,#668),.UNSPECIFIED.,.F.,.F.), the fields
				// give degree 2, five control points and an open curve.
				List<string> campi = GM.CampiFunzione(S.Substring(k));
				SC.isClosed = campi[3] == ".T.";
				SC.grado = Convert.ToInt32(campi[0]);
				List<string> campi2 = GM.CampiFunzione(campi[1]);

				SC.CARTESIAN_POINTs = new CARTESIAN_POINT[campi2.Count];
				for (int i = 0; i < campi2.Count; ++i)
				{
					int N = GM.NumeroRiga(campi2[i]);
					if (StepL[N] is string)
					{
						SC.CARTESIAN_POINTs[i] = new CARTESIAN_POINT((string)StepL[N]);
						StepL[N] = SC.CARTESIAN_POINTs[i];
					}
					else
						SC.CARTESIAN_POINTs[i] = (CARTESIAN_POINT)StepL[N];
				}

				if (S.Contains("B_SPLINE_CURVE_WITH_KNOTS"))
				{
					S1 = S.Substring(S.IndexOf("B_SPLINE_CURVE_WITH_KNOTS"));
					campi = GM.CampiFunzione(S1);
					// For the example, the multiplicities are (3,3) and the knots are
					// (28.0346705661894, 19.9824997530475).
					SC.multiplicicy = GM.IntegerArray(GM.CampiFunzione(campi[0]));
					SC.knot = GM.DoubleArray(GM.CampiFunzione(campi[1]));
				}

				// Troviamo i pesi:
				if (S.Contains("RATIONAL_B_SPLINE_CURVE"))
				{
					S1 = S.Substring(S.IndexOf("RATIONAL_B_SPLINE_CURVE"));
					campi = GM.CampiFunzione(S1);
					// Cuts field 0 just after its first ')', so only the weight list remains, for
					// example (1.,1.,-1.).
					if (campi[0].Contains(")"))
						campi[0] = campi[0].Substring(0, campi[0].IndexOf(")") + 1);
					SC.rationalVals = GM.DoubleArray(GM.CampiFunzione(campi[0]));
				}

				campi = null;
				campi2 = null;
				S1 = null;
				return;
			}

			k = S.IndexOf("SURFACE_CURVE");
			if (k >= 0)
			{
				// #30=SURFACE_CURVE('',#31,(#17,#25,#29),.PCURVE_S1.);
				List<string> campi = GM.CampiFunzione(S.Substring(k));
				int N = GM.NumeroRiga(campi[0]);
				if (StepL[N] is string)
				{
					string s = (string)StepL[N];
					// #1128=SURFACE_CURVE('',#1129,(#1218,#1215,#1222),.CURVE_3D.);
					this.SC = SA.LeggiCurva(s.Split(new char[] { '(' })[0].Trim(), (string)StepL[N]);
					StepL[N] = this.SC;
				}
				else
					this.SC = (STEP_CURVE)StepL[N];

				// Reports the curve index through Macro.g_f_f when no curve was obtained.
				if (this.SC == null)
					Macro.g_f_f("II=" + N);
			}
		}
	}

	/// <summary>
	/// <br>#7249=COMPOSITE_CURVE('',(#7260,#7262,#7264,#7266,#7269),.U.);</br>
	/// </summary>
	public class COMPOSITE_CURVE
	{
		private COMPOSITE_CURVE_SEGMENT[] COMPOSITE_CURVE_SEGMENTs;

		public COMPOSITE_CURVE(StepAssembly2 SA, object[] StepL, string S)
		{
			List<string> campi;

			// Every '#' is removed first, so the items in field 1 are plain numbers.
			// GM.IntegerArray turns them straight into StepL indices: (#7260,#7262,...) becomes
			// 7260, 7262, and so on.
			campi = GM.CampiFunzione(S.Replace("#", ""));

			campi = GM.CampiFunzione(campi[1]);
			int N;
			int[] I = GM.IntegerArray(campi);
			COMPOSITE_CURVE_SEGMENTs = new COMPOSITE_CURVE_SEGMENT[I.Length];
			for (int i = 0; i < I.Length; ++i)
			{
				N = I[i];
				if (StepL[N] is string)
				{
					this.COMPOSITE_CURVE_SEGMENTs[i] = new COMPOSITE_CURVE_SEGMENT(SA, StepL, (string)StepL[N]);
					StepL[N] = this.COMPOSITE_CURVE_SEGMENTs[i];
				}
				else
					this.COMPOSITE_CURVE_SEGMENTs[i] = (COMPOSITE_CURVE_SEGMENT)StepL[N];
			}
		}
	}

	public class ORIENTED_EDGE
	{
		public EDGE_CURVE EDGE_CURVE;

		public bool versoEF;

		public ORIENTED_EDGE()
		{}

		public ORIENTED_EDGE(StepAssembly2 SA, object[] StepL, string S)
		{
//ORIENTED_EDGE('',*,*,#649,.F.);
			List<string> campi = GM.CampiFunzione(S);
			// Fields 1 and 2 ('*') are ignored. Any value other than ".F." in field 4 counts as
			// same sense.
			this.versoEF = campi[4].Trim() != ".F.";
			int N = GM.NumeroRiga(campi[3]);
			if (StepL[N] is string)
			{
				this.EDGE_CURVE = new EDGE_CURVE(SA, StepL, (string)StepL[N]);
				StepL[N] = this.EDGE_CURVE;
			}
			else
				this.EDGE_CURVE = (EDGE_CURVE)StepL[N];
		}
	}

	/// <summary>
	/// <br>#7260=COMPOSITE_CURVE_SEGMENT(.U.,.T.,#7323);</br>
	/// </summary>
	public class COMPOSITE_CURVE_SEGMENT : ORIENTED_EDGE
	{
		/// <summary>
		/// Represents a segment as an oriented edge so it can be treated like one. The EDGE_CURVE
		/// created here is registered in SA.EDGE_CURVEL, has no vertices and has versoE set to
		/// true. Only the parent curve from field 2 is stored back into StepL. versoEF is true only
		/// when field 1 is exactly ".T.", with no trimming, unlike ORIENTED_EDGE.
		/// </summary>
		public COMPOSITE_CURVE_SEGMENT(StepAssembly2 SA, object[] StepL, string S)
		{
			// .F.,.T.,#7539
			List<string> campi = GM.CampiFunzione(S);
			this.versoEF = campi[1] == ".T.";
			int N = GM.NumeroRiga(campi[2]);
			EDGE_CURVE = new EDGE_CURVE(SA);
			this.EDGE_CURVE.versoE = true;
			if (StepL[N] is string)
			{
				this.EDGE_CURVE.SC = SA.LeggiCurva((string)StepL[N]);
				StepL[N] = this.EDGE_CURVE.SC;
			}
			else
				this.EDGE_CURVE.SC = (STEP_CURVE)StepL[N];
		}
	}

	public class EDGE_LOOP
	{
		public ORIENTED_EDGE[] ORIENTED_EDGEs;

		public EDGE_LOOP()
		{ }

		public EDGE_LOOP(StepAssembly2 SA, object[] StepL, string S)
		{
			List<string> campi;

			campi = GM.CampiFunzione(S);

			// Field 1 lists the oriented edges. The array keeps their order, and a repeated
			// reference yields the same object at both positions.
			campi = GM.CampiFunzione(campi[1]);
			this.ORIENTED_EDGEs = new ORIENTED_EDGE[campi.Count];
			for (int i = 0; i < campi.Count; ++i)
			{
				int N = GM.NumeroRiga(campi[i]);
				if (StepL[N] is string)
				{
					this.ORIENTED_EDGEs[i] = new ORIENTED_EDGE(SA, StepL, (string)StepL[N]);
					StepL[N] = this.ORIENTED_EDGEs[i];
				}
				else
					this.ORIENTED_EDGEs[i] = (ORIENTED_EDGE)StepL[N];
			}
		}
	}

	public class VECTOR
	{
		public double[] Direction
		{
			get { return this.DIRECTION.Direction; }
		}

		public DIRECTION DIRECTION;

		public double scale = 1;

		public VECTOR(object[] StepL, string S)
		{
			List<string> campi = GM.CampiFunzione(S);

			int N = GM.NumeroRiga(campi[1]);
			if (StepL[N] is string)
			{
				this.DIRECTION = new DIRECTION((string)StepL[N]);
				StepL[N] = this.DIRECTION;
			}
			else
				this.DIRECTION = (DIRECTION)StepL[N];
			// Field 2 is the magnitude. Any failure, whether a missing field or text that cannot
			// be parsed, is caught and leaves scale at 1.
			try
			{
				this.scale = Convert.ToDouble(campi[2], CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{ }
		}
	}

	public class CARTESIAN_POINT
	{
		public double[] point;

		public CARTESIAN_POINT(string S)
		{
			List<string> campi;
			campi = GM.CampiFunzione(S);
			// Field 1 is the coordinate list, which GM.DoubleArray3 turns into the three-element
			// point array.
			campi = GM.CampiFunzione(campi[1]);
			this.point = GM.DoubleArray3(campi);
		}
	}

	public class VERTEX_POINT
	{
		public double[] punto
		{
			get { return this.CARTESIAN_POINT.point; }
		}

		public CARTESIAN_POINT CARTESIAN_POINT;

		public VERTEX_POINT()
		{ }

		public VERTEX_POINT(object[] StepL, string S)
		{
			// #347=VERTEX_POINT('',#926);
			List<string> campi = GM.CampiFunzione(S);

			int N = GM.NumeroRiga(campi[1]);
			if (StepL[N] is string)
			{
				this.CARTESIAN_POINT = new CARTESIAN_POINT((string)StepL[N]);
				StepL[N] = this.CARTESIAN_POINT;
			}
			else
				this.CARTESIAN_POINT = (CARTESIAN_POINT)StepL[N];
		}
	}

	public class ADVANCED_FACE
	{
		/// <summary>
		/// Keeps the raw record text as given.
		/// </summary>
		public string s;
		/// <summary>
		/// <br>Messo perchè serve alle macro.</br>
		/// </summary>
		public bool versoAF;

		public SURFACE SURFACE;

		public FACE_BOUND[] BL;

		public float[] rgb;

		public FacciaBly FBly;

		/// <summary>
		/// Expects plain record numbers, because callers strip '#' before splitting. Each bound's
		/// own record text decides its type: text containing FACE_OUTER_BOUND becomes a
		/// FACE_OUTER_BOUND, and anything else becomes a FACE_BOUND.
		/// </summary>
		public void LeggiBL(StepAssembly2 SA, object[] StepL, List<string> campi2)
		{
			int[] I = GM.IntegerArray(campi2);
			this.BL = new FACE_BOUND[I.Length];
			for (int i = 0; i < I.Length; ++i)
			{
				int N = I[i];
				if (StepL[N] is string)
				{
					if (((string)StepL[N]).Contains("FACE_OUTER_BOUND"))
						this.BL[i] = new FACE_OUTER_BOUND(SA, StepL, (string)StepL[N]);
					else
						this.BL[i] = new FACE_BOUND(SA, StepL, (string)StepL[N]);
					StepL[N] = this.BL[i];
				}
				else
					this.BL[i] = (FACE_BOUND)StepL[N];
			}
		}

		public ADVANCED_FACE()
		{ }

		public ADVANCED_FACE(StepAssembly2 SA, object[] StepL, string S)
		{
			this.s = S;
			// '#' becomes a space, so the bound list in field 1 can be read by GM.IntegerArray.
			// Field 2 is the surface and field 3 the same-sense flag.
			List<string> campi = GM.CampiFunzione(S.Replace('#', ' '));

			List<string> campi2 = GM.CampiFunzione(campi[1]);
			// An empty bound list leaves BL null instead of a zero-length array.
			if (campi2.Count > 0 && campi2[0].Trim().Length > 0)
				LeggiBL(SA, StepL, campi2);

			int N = GM.NumeroRiga(campi[2]);
			if (StepL[N] is string)
			{
				string s = (string)StepL[N];
				this.SURFACE = SA.LeggiSuperficie(s.Split(new char[] { '(' })[0].Trim(), s);
				StepL[N] = this.SURFACE;
			}
			else
				this.SURFACE = (SURFACE)StepL[N];

			this.versoAF = campi[3].Trim() != ".F.";
		}
	}

	public class CURVE_BOUNDED_SURFACE : ADVANCED_FACE
	{
		/// <summary>
		/// Field 1 is the basis surface and field 2 the boundary list, which is read
		/// unconditionally. versoAF is always true here.
		/// </summary>
		public CURVE_BOUNDED_SURFACE(StepAssembly2 SA, object[] StepL, string S)
		{
			this.s = S;
			List<string> campi = GM.CampiFunzione(S.Replace('#', ' '));

			List<string> campi2 = GM.CampiFunzione(campi[2]);
			LeggiBL(SA, StepL, campi2);

			int N = GM.NumeroRiga(campi[1]);
			if (StepL[N] is string)
			{
				string s = (string)StepL[N];
				// The surface object is not written back into StepL, so another reference to the
				// same record parses it again.
				this.SURFACE = SA.LeggiSuperficie(s.Split(new char[] { '(' })[0].Trim(), s);
			}
			else
				this.SURFACE = (SURFACE)StepL[N];

			this.versoAF = true;
		}
	}
}
