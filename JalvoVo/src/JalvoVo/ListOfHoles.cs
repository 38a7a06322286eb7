/*
 * Holds one table face as a set of hole positions in `holes`, each matched at the same index by a
 * seat `Ball` in `TutteLeSedi`. Its orientation is stored as the three axis rows of `M_` plus an
 * origin `O_`, optionally composed with `TrasformMat` and then with the owning cube's `CDoc.mview`
 * to give the rotated and 4x4 matrices. Seat labels come from two coordinate-to-code dictionaries
 * built once, on first lookup, from the current seats. `CheckBrother` and `CreateNotMovableSedi`
 * walk the cube list of the current station in `parentCube.F1`: the first links tables lying in
 * the same plane, the second marks the seats that cubes placed on this table occupy and reassigns
 * those cubes to the owning table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;

namespace JalvoVo
{
	[Serializable]
	public class ListOfHoles
	{
		/// <summary>
		/// Bound passed to `Cube.MinPoint` and `Cube.MaxPoint` when `CreateNotMovableSedi` shrinks
		/// a large footprint to four corners.
		/// </summary>
		public double[] maxdist;

		public List<Point2d> UsableFisso_;

		public bool requiredSetted;

		public bool vedePezzo;

		public bool required = true;

		public bool Vertical;

		public List<ListOfHoles> brothers = new List<ListOfHoles>();

		/// <summary>
		/// Kept index-aligned with `TutteLeSedi` by `AddHole` and `RemoveHole`, so an index found
		/// here addresses the matching seat.
		/// </summary>
		public List<Point2d> holes = new List<Point2d>();

		public List<Point2d> holesused = new List<Point2d>();

		/// <summary>
		/// Index 0 maps X values to letter codes and index 1 maps Y values to number codes; it is
		/// built lazily and nothing in this class clears it, so seats added later get "00" from the
		/// code lookups.
		/// </summary>
		private Dictionary<double, string>[] Dict_codes;

		public List<Ball> TutteLeSedi = new List<Ball>();

		public List<Ball> NotMovableSedi = new List<Ball>();

		public int type;

		public List<EvmerelM> SizeIn = new List<EvmerelM>();

		public List<EvmerelM> SizeOut = new List<EvmerelM>();

		/// <summary>
		/// Grid step between holes used by `AddHoleRange`.
		/// </summary>
		public int passo;

		/// <summary>
		/// Row-major 3x3 whose rows are the X, Y and Z axes given to the full constructor.
		/// </summary>
		public double[] M_;

		public double[] O_;

		private double[] Mrotated16_;

		public double[] M16_;

		public Sedi possSedi;

		public double[] pixelArray;

		public double[] Dist;

		public int loHCentre;

		public int X;

		public int Y;

		public double min_distance;

		public double min_distance_setted;

		public double max_distance_setted;

		public bool disableMinD;

		public bool LockedH;

		public Cube parentCube;

		public List<ListOfHoles> UsableIndexLoh = new List<ListOfHoles>();

		public double DistanceLohParent;

		public ListOfHoles LohParentTemp;

		/// <summary>
		/// 4x4 laid out like `mview`: elements i, i+4 and i+8 form the rotation and 12..14 the
		/// translation.
		/// </summary>
		public double[] TrasformMat;

		public int ID;

		/// <summary>
		/// Cache for `M`, filled on the first read while `TrasformMat` is set and never recomputed
		/// afterwards.
		/// </summary>
		private double[] tempM;

		public double[] tempMrotated;

		public List<Point2d> UsableFisso
		{
get
{
	return this.UsableFisso_;
}
set
{
	this.UsableFisso_ = value;
}
		}

		/// <summary>
		/// Duplicate points are ignored by the private overload.
		/// </summary>
		public void AddHole(double xcoord, double ycoord, bool conic, bool invisible)
		{
this.AddHole(new Point2d(xcoord, ycoord), conic, invisible);
		}

		/// <summary>
		/// `X` and `Y` must be non-empty and sorted, because the first and last entries give the
		/// extent. The scale is 2 px per unit with a 25-unit margin. For example, X from -100 to
		/// 100 gives a width of (200+50)*2 = 500 px, and the offset (100+25)*2 = 250 places X=0 at
		/// pixel 250.
		/// </summary>
		public void DrawLoh(List<double> X, List<double> Y)
		{
StringFormat stringFormat = new StringFormat();
stringFormat.LineAlignment = StringAlignment.Center;
stringFormat.Alignment = StringAlignment.Center;
double num = 2.0;
double[] array = new double[2];
double num2 = X[X.Count - 1] - X[0];
double num3 = Y[Y.Count - 1] - Y[0];
double num4 = 25.0;
num2 += num4 * 2.0;
num3 += num4 * 2.0;
num2 *= num;
num3 *= num;
array[0] = (-X[0] + X[X.Count - 1]) / 2.0;
array[1] = (-Y[0] + Y[Y.Count - 1]) / 2.0;
array[0] += num4;
array[1] += num4;
array[0] *= num;
array[1] *= num;
Bitmap bitmap = new Bitmap((int)num2, (int)num3, PixelFormat.Format24bppRgb);
Graphics graphics = Graphics.FromImage(bitmap);
graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
graphics.FillRectangle(Brushes.White, 0, 0, (int)num2, (int)num3);
float num5 = (float)(5.0 * num);
int num6 = (int)(10.0 * num);
Font font = new Font("Arial-Bold", num5);
Pen p = new Pen(Brushes.Black, 2f);
// The border is inset by one unit on each side.
graphics.DrawRectangle(p, (float)(1.0 * num), (float)(1.0 * num), (float)(num2 - 2.0 * num), (float)(num3 - 2.0 * num));
foreach (Ball current in this.TutteLeSedi)
{
	// Each seat is drawn as a circle of radius `num6` (20 px), centred on its scaled position,
	// with its code written at the centre.
	int num7 = (int)(array[0] + current.ct.X__ * num - (double)num6);
	int num8 = (int)(array[1] + current.ct.Y__ * num - (double)num6);
	graphics.DrawEllipse(p, num7, num8, num6 * 2, num6 * 2);
	string xYCode = this.GetXYCode(current.ct.X__, current.ct.Y__);
	graphics.DrawString(xYCode, font, Brushes.Black, (float)(num7 + num6), (float)(num8 + num6), stringFormat);
}
// The file name is the part name plus ".jpg". The image is written to C:\temp, and any exception
// from saving is swallowed.
string text = this.parentCube.CDoc.Compo.Part.partName + ".jpg";
string path = Path.Combine(Path.GetDirectoryName(Application.LocalUserAppDataPath), text);
string text2 = Path.Combine("C:\\temp\\", text);
try
{
	bitmap.Save(text2, ImageFormat.Jpeg);
}
catch (Exception)
{
}
		}

		/// <summary>
		/// Indexes past the alphabet recurse on index-26 and append the first character of that
		/// result. For example, 26 gives "A"+"A" = "AA", 27 gives "BB", and 52 gives GetAlpha(26) =
		/// "AA", then "AAA".
		/// </summary>
		public string GetAlpha(char[] alpha, int index)
		{
int num = alpha.Length;
if (index < num)
{
	return alpha[index].ToString();
}
index -= num;
string prefix = this.GetAlpha(alpha, index);
return prefix + prefix[0].ToString();
		}

		private string Lettera(int index, string sign, char[] alpha2)
		{
return sign + this.GetAlpha(alpha2, index);
		}

		/// <summary>
		/// Seat coordinates are split about the midpoint of their extremes and numbered outward
		/// from it: X gets signed letters and Y signed numbers, and the two codes are concatenated.
		/// Lookup uses the exact double as the key, and a coordinate with no entry yields "00".
		/// </summary>
		public string GetXYCode(double X, double Y)
		{
char[] alpha = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
// At least one seat must exist on the first call, because the first element of each sorted list is
// read.
if (this.Dict_codes == null || this.Dict_codes[0] == null)
{
	this.Dict_codes = new Dictionary<double, string>[2];
	List<double>[] array = new List<double>[2];
	array[0] = new List<double>();
	array[1] = new List<double>();
	foreach (Ball current in this.TutteLeSedi)
	{
		if (!array[0].Contains(current.ct.X__))
		{
			array[0].Add(current.ct.X__);
		}
		if (!array[1].Contains(current.ct.Y__))
		{
			array[1].Add(current.ct.Y__);
		}
	}
	array[0].Sort();
	array[1].Sort();
	double[] array2 = new double[2];
	for (int i = 0; i < 2; i++)
	{
		// Midpoint of the smallest and largest distinct value; for X values -60,-30,0,30,60 it is
		// 0.
		array2[i] = (array[i][0] + array[i][array[i].Count - 1]) / 2.0;
	}
	List<double>[] array3 = new List<double>[]
	{
		new List<double>(),
		new List<double>()
	};
	List<double>[] array4 = new List<double>[]
	{
		new List<double>(),
		new List<double>()
	};
	for (int j = 0; j < 2; j++)
	{
		this.Dict_codes[j] = new Dictionary<double, string>();
		foreach (double current2 in array[j])
		{
			// The comparison is rounded to 0.1, so a value within 0.05 below the midpoint still
			// counts as the positive side.
			if (Math.Round(current2 - array2[j], 1) >= 0.0)
			{
				array3[j].Add(current2);
			}
			else
			{
				array4[j].Add(current2);
			}
		}
	}
	for (int k = 0; k < 2; k++)
	{
		// `array3[k]` is never empty here, because the maximum is always at or above the midpoint.
		// The flag is set when the lowest positive-side value sits on the midpoint.
		bool flag = Math.Round(array3[k][0] - array2[k], 1) == 0.0;
		int num = 0;
		if (flag)
		{
			num = 1;
		}
		int num2 = 0;
		// Negative-side values are walked from nearest to farthest. With a seat on the midpoint, X
		// letters start at B: for -60,-30,0,30,60 this gives -30 = "-B" and -60 = "-C". Y numbers
		// ignore the offset and give "-1" and "-2".
		for (int l = array4[k].Count - 1; l >= 0; l--)
		{
			string value;
			if (k == 0)
			{
				value = this.Lettera(num2 + num, "-", alpha);
			}
			else
			{
				value = "-" + (num2 + 1);
			}
			num2++;
			this.Dict_codes[k].Add(array4[k][l], value);
		}
		// Positive-side X values get +A, +B and so on from the midpoint. Y subtracts the offset,
		// so the values 0,30,60 map to "+0", "+1" and "+2", and the centre seat reads "+A+0". With
		// no seat on the midpoint (±15, ±45), both sides start at A or 1.
		for (int m = 0; m < array3[k].Count; m++)
		{
			string value;
			if (k == 0)
			{
				value = this.Lettera(m, "+", alpha);
			}
			else
			{
				value = "+" + (m + 1 - num);
			}
			this.Dict_codes[k].Add(array3[k][m], value);
		}
	}
}
string result;
if (!this.Dict_codes[0].TryGetValue(X, out result))
{
	return "00";
}
string result2;
if (!this.Dict_codes[1].TryGetValue(Y, out result2))
{
	return "00";
}
return result + result2;
		}

		/// <summary>
		/// Shares the `Dict_codes` cache with `GetXYCode`, so whichever method builds it first
		/// fixes the codes for both. Here values are split by sign rather than by midpoint. When
		/// the lowest non-negative value sits on the midpoint, key 0.0 maps to "A" or "0". The
		/// picture is drawn only when the dictionaries are built.
		/// </summary>
		public string GetXYCodeOld(double X, double Y)
		{
if (this.Dict_codes == null || this.Dict_codes[0] == null)
{
	this.Dict_codes = new Dictionary<double, string>[2];
	List<double>[] array = new List<double>[2];
	array[0] = new List<double>();
	array[1] = new List<double>();
	foreach (Ball current in this.TutteLeSedi)
	{
		if (!array[0].Contains(current.ct.X__))
		{
			array[0].Add(current.ct.X__);
		}
		if (!array[1].Contains(current.ct.Y__))
		{
			array[1].Add(current.ct.Y__);
		}
	}
	array[0].Sort();
	array[1].Sort();
	double[] array2 = new double[2];
	for (int i = 0; i < 2; i++)
	{
		array2[i] = (array[i][0] + array[i][array[i].Count - 1]) / 2.0;
	}
	List<double>[] array3 = new List<double>[]
	{
		new List<double>(),
		new List<double>()
	};
	List<double>[] array4 = new List<double>[]
	{
		new List<double>(),
		new List<double>()
	};
	for (int j = 0; j < 2; j++)
	{
		foreach (double current2 in array[j])
		{
			if (current2 >= 0.0)
			{
				array3[j].Add(current2);
			}
			else
			{
				array4[j].Add(current2);
			}
		}
	}
	char[] alpha = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
	for (int k = 0; k < 2; k++)
	{
		this.Dict_codes[k] = new Dictionary<double, string>();
		bool flag = Math.Round(array3[k][0] - array2[k], 1) == 0.0;
		int num = 0;
		if (flag)
		{
			num = 1;
			if (k == 0)
			{
				this.Dict_codes[k].Add(0.0, alpha[0].ToString());
			}
			else
			{
				this.Dict_codes[k].Add(0.0, "0");
			}
		}
		for (int l = num; l < array3[k].Count; l++)
		{
			// The loop starts at `num`, so the entry already added under 0.0 is skipped. X uses
			// the letter at index l, and Y uses l or l+1 depending on the flag.
			this.Dict_codes[k].Add(array3[k][l], (k == 0) ? ("+" + this.GetAlpha(alpha, l)) : ("+" + (flag ? l : (l + 1))));
		}
		int num2 = num;
		for (int m = array4[k].Count - 1; m >= 0; m--)
		{
			// Numbering continues outward from `num` on the negative side.
			this.Dict_codes[k].Add(array4[k][m], (k == 0) ? ("-" + this.GetAlpha(alpha, num2)) : ("-" + (num2 + 1)));
			num2++;
		}
	}
	this.DrawLoh(array[0], array[1]);
}
string result;
if (!this.Dict_codes[0].TryGetValue(X, out result))
{
	return "00";
}
string result2;
if (!this.Dict_codes[1].TryGetValue(Y, out result2))
{
	return "00";
}
return result + result2;
		}

		/// <summary>
		/// `IndexOf` uses `Point2d` equality, and the same index is removed from both aligned
		/// lists. A point that is not present is ignored.
		/// </summary>
		public void RemoveHole(double X, double Y)
		{
Point2d item = new Point2d(X, Y);
int num = this.holes.IndexOf(item);
if (num >= 0)
{
	this.holes.RemoveAt(num);
	this.TutteLeSedi.RemoveAt(num);
}
		}

		/// <summary>
		/// Fills an inclusive rectangle on a `passo` grid; for example, 0..60 with step 30 adds x =
		/// 0, 30 and 60. `passo` must be positive, or the loops never advance.
		/// </summary>
		public void AddHoleRange(double xcoord1, double ycoord1, double xcoord2, double ycoord2, bool conic, bool invisible)
		{
double num = xcoord1;
while (num <= xcoord2)
{
	double num2 = ycoord1;
	while (num2 <= ycoord2)
	{
		Point2d pt = new Point2d(num, num2);
		this.AddHole(pt, conic, invisible);
		num2 += (double)this.passo;
	}
	num += (double)this.passo;
}
		}

		/// <summary>
		/// Takes the minimum of X and of Y independently, so the result need not be an existing
		/// hole; it throws if `holes` is empty.
		/// </summary>
		public Point2d MinPoint()
		{
double x = this.holes[0].X;
double y = this.holes[0].Y;
foreach (Point2d current in this.holes)
{
	if (current.X <= x)
	{
		x = current.X;
	}
	if (current.Y <= y)
	{
		y = current.Y;
	}
}
return new Point2d(x, y);
		}

		/// <summary>
		/// Takes the maximum of X and of Y independently, with the same empty-list behaviour as
		/// `MinPoint`.
		/// </summary>
		public Point2d MaxPoint()
		{
double x = this.holes[0].X;
double y = this.holes[0].Y;
foreach (Point2d current in this.holes)
{
	if (current.X >= x)
	{
		x = current.X;
	}
	if (current.Y >= y)
	{
		y = current.Y;
	}
}
return new Point2d(x, y);
		}

		~ListOfHoles()
		{
		}

		private void AddHole(Point2d pt, bool conic, bool invisible)
		{
if (!this.holes.Contains(pt))
{
	this.holes.Add(pt);
	// `SizeOut` must contain at least one entry, because every new seat takes `SizeOut[0]`.
	this.TutteLeSedi.Add(new Ball(this, 0u, this.SizeOut[0], 0.0, pt, conic, invisible));
}
		}

		/// <summary>
		/// Each axis row of `M_` is multiplied by the rotation part of `TrasformMat`: component i
		/// of row r is the sum over k of M_[3r+k] * T[i+4k].
		/// </summary>
		public double[] M
		{
get
{
	if (this.TrasformMat != null)
	{
		if (this.tempM == null)
		{
			this.tempM = new double[9];
			for (int i = 0; i < 3; i++)
			{
				this.tempM[i] = this.M_[0] * this.TrasformMat[i] + this.M_[1] * this.TrasformMat[i + 4] + this.M_[2] * this.TrasformMat[i + 8];
				this.tempM[i + 3] = this.M_[3] * this.TrasformMat[i] + this.M_[4] * this.TrasformMat[i + 4] + this.M_[5] * this.TrasformMat[i + 8];
				this.tempM[i + 6] = this.M_[6] * this.TrasformMat[i] + this.M_[7] * this.TrasformMat[i + 4] + this.M_[8] * this.TrasformMat[i + 8];
			}
		}
		return this.tempM;
	}
	return this.M_;
}
		}

		/// <summary>
		/// Rotates the origin and adds the translation at 12..14. Unlike `M`, this is recomputed
		/// into a new array on every read.
		/// </summary>
		public double[] O
		{
get
{
	if (this.TrasformMat != null)
	{
		double[] array = new double[3];
		for (int i = 0; i < 3; i++)
		{
			array[i] = this.O_[0] * this.TrasformMat[i] + this.O_[1] * this.TrasformMat[i + 4] + this.O_[2] * this.TrasformMat[i + 8] + this.TrasformMat[12 + i];
		}
		return array;
	}
	return this.O_;
}
		}

		/// <summary>
		/// Packs `M` rows into elements 0-2, 4-6 and 8-10 and `O` into 12-14, using the
		/// `TrasformMat` layout. Without a parent cube, it returns the cached array with only
		/// element 15 set to 1. Each read overwrites the same cached array.
		/// </summary>
		public double[] M16
		{
get
{
	if (this.M16_ == null)
	{
		this.M16_ = new double[16];
		this.M16_[3] = (this.M16_[7] = (this.M16_[11] = 0.0));
		this.M16_[15] = 1.0;
	}
	if (this.parentCube == null)
	{
		return this.M16_;
	}
	for (int i = 0; i < 3; i++)
	{
		this.M16_[i] = this.M[i];
		this.M16_[i + 4] = this.M[3 + i];
		this.M16_[i + 8] = this.M[6 + i];
		this.M16_[i + 12] = this.O[i];
		this.M16_[15] = 1.0;
	}
	return this.M16_;
}
		}

		/// <summary>
		/// Same product as `Mrotated`, but stored in a freshly allocated array.
		/// </summary>
		public void SetTempMrotated()
		{
this.tempMrotated = new double[9];
for (int i = 0; i < 3; i++)
{
	this.tempMrotated[i] = this.M[0] * this.parentCube.CDoc.mview[i] + this.M[1] * this.parentCube.CDoc.mview[i + 4] + this.M[2] * this.parentCube.CDoc.mview[i + 8];
	this.tempMrotated[i + 3] = this.M[3] * this.parentCube.CDoc.mview[i] + this.M[4] * this.parentCube.CDoc.mview[i + 4] + this.M[5] * this.parentCube.CDoc.mview[i + 8];
	this.tempMrotated[i + 6] = this.M[6] * this.parentCube.CDoc.mview[i] + this.M[7] * this.parentCube.CDoc.mview[i + 4] + this.M[8] * this.parentCube.CDoc.mview[i + 8];
}
		}

		/// <summary>
		/// Rotates the `M` rows by the 3x3 part of the parent's `mview` into one reused array, so a
		/// reference kept by a caller changes on the next read. `parentCube` must be set.
		/// </summary>
		public double[] Mrotated
		{
get
{
	if (this.tempMrotated == null)
	{
		this.tempMrotated = new double[9];
	}
	for (int i = 0; i < 3; i++)
	{
		this.tempMrotated[i] = this.M[0] * this.parentCube.CDoc.mview[i] + this.M[1] * this.parentCube.CDoc.mview[i + 4] + this.M[2] * this.parentCube.CDoc.mview[i + 8];
		this.tempMrotated[i + 3] = this.M[3] * this.parentCube.CDoc.mview[i] + this.M[4] * this.parentCube.CDoc.mview[i + 4] + this.M[5] * this.parentCube.CDoc.mview[i + 8];
		this.tempMrotated[i + 6] = this.M[6] * this.parentCube.CDoc.mview[i] + this.M[7] * this.parentCube.CDoc.mview[i + 4] + this.M[8] * this.parentCube.CDoc.mview[i + 8];
	}
	return this.tempMrotated;
}
		}

		/// <summary>
		/// Like `M16`, but the rows and the origin are first transformed by `mview`, with the
		/// origin also receiving `mview[12..14]`.
		/// </summary>
		public double[] Mrotated16
		{
get
{
	if (this.Mrotated16_ == null)
	{
		this.Mrotated16_ = new double[16];
		this.Mrotated16_[3] = (this.Mrotated16_[7] = (this.Mrotated16_[11] = 0.0));
		this.Mrotated16_[15] = 1.0;
	}
	if (this.parentCube == null)
	{
		return this.Mrotated16_;
	}
	for (int i = 0; i < 3; i++)
	{
		this.Mrotated16_[i] = this.M[0] * this.parentCube.CDoc.mview[i] + this.M[1] * this.parentCube.CDoc.mview[i + 4] + this.M[2] * this.parentCube.CDoc.mview[i + 8];
		this.Mrotated16_[i + 4] = this.M[3] * this.parentCube.CDoc.mview[i] + this.M[4] * this.parentCube.CDoc.mview[i + 4] + this.M[5] * this.parentCube.CDoc.mview[i + 8];
		this.Mrotated16_[i + 8] = this.M[6] * this.parentCube.CDoc.mview[i] + this.M[7] * this.parentCube.CDoc.mview[i + 4] + this.M[8] * this.parentCube.CDoc.mview[i + 8];
		this.Mrotated16_[i + 12] = this.O[0] * this.parentCube.CDoc.mview[i] + this.O[1] * this.parentCube.CDoc.mview[i + 4] + this.O[2] * this.parentCube.CDoc.mview[i + 8] + this.parentCube.CDoc.mview[12 + i];
	}
	return this.Mrotated16_;
}
		}

		/// <summary>
		/// Compares the third axis row with the result of `Utility.Inner` on the first two rows
		/// using exact equality, with no tolerance.
		/// </summary>
		public bool CheckCross()
		{
double[] va = new double[]
{
	this.M[0],
	this.M[1],
	this.M[2]
};
double[] vb = new double[]
{
	this.M[3],
	this.M[4],
	this.M[5]
};
double[] array = new double[3];
Utility.Inner(va, vb, array);
return array[0] == this.M[6] && array[1] == this.M[7] && array[2] == this.M[8];
		}

		/// <summary>
		/// Clears the list when the parent cube has no children. Otherwise it keeps only the seats
		/// whose `isNMS` is non-zero before re-tagging.
		/// </summary>
		public void CreateNotMovableSedi()
		{
if (this.parentCube.childCube.Count == 0)
{
	this.NotMovableSedi.Clear();
}
if (this.NotMovableSedi.Count > 0)
{
	for (int i = this.NotMovableSedi.Count - 1; i >= 0; i--)
	{
		if (this.NotMovableSedi[i].isNMS == 0)
		{
			this.NotMovableSedi.RemoveAt(i);
		}
	}
}
// Handles each cube of the current station whose type is neither `FASE_MACCHINA` nor the default,
// and which sits on this table.
for (int j = 0; j < this.parentCube.F1.cubelist[(int)this.parentCube.F1.currentST].Count; j++)
{
	if (this.parentCube.F1.cubelist[(int)this.parentCube.F1.currentST][j].Type != TableType.FASE_MACCHINA)
	{
		if (this.parentCube.F1.cubelist[(int)this.parentCube.F1.currentST][j].Type != default(TableType))
		{
			if (this.parentCube.F1.cubelist[(int)this.parentCube.F1.currentST][j].Table == this)
			{
				ListOfHoles listOfHoles = this.parentCube.F1.cubelist[(int)this.parentCube.F1.currentST][j].holestocheck;
				List<Point2d> list = this.parentCube.F1.cubelist[(int)this.parentCube.F1.currentST][j].GimmePointsOnTable(this.parentCube.F1.doclist[(int)this.parentCube.F1.currentST][2 + j].mview);
				if (listOfHoles != null)
				{
					list = this.parentCube.GimmePointsOnTable(listOfHoles, this);
					List<Point2d> list2 = new List<Point2d>();
					// A footprint of more than six points is reduced to the four corners of its
					// bounding rectangle, with `maxdist` constraining the corner that was not
					// taken directly.
					if (list.Count > 6)
					{
						Point2d point2d = Cube.MinPoint(list);
						Point2d point2d2;
						if (!this.holes.Contains(point2d))
						{
							point2d2 = Cube.MaxPoint(list);
							point2d = Cube.MinPoint(list, point2d2, this, this.maxdist);
						}
						else
						{
							point2d2 = Cube.MaxPoint(list, point2d, this, this.maxdist);
						}
						Point2d item = new Point2d(point2d.X, point2d2.Y);
						Point2d item2 = new Point2d(point2d2.X, point2d.Y);
						list2.Add(point2d);
						list2.Add(point2d2);
						list2.Add(item);
						list2.Add(item2);
					}
					else
					{
						foreach (Point2d current in list)
						{
							list2.Add(current);
						}
					}
					double num = this.parentCube.F1.cubelist[(int)this.parentCube.F1.currentST][j].distanceCubeParent;
					// Prefers the cube's first input size when this table accepts it. Otherwise it
					// takes the first shared size whose first combination height is at most
					// `distanceCubeParent`.
					EvmerelM evmerelM = listOfHoles.SizeIn[0];
					if (!this.SizeOut.Contains(evmerelM))
					{
						foreach (EvmerelM current2 in listOfHoles.SizeIn)
						{
							if (this.SizeOut.Contains(current2) && current2.Combs[0].H <= num)
							{
								evmerelM = current2;
								break;
							}
						}
					}
					Ball ball = new Ball();
					ball.sizeInSede = evmerelM;
					ball.LoH = this;
					Combination combination = this.parentCube.F1.Find_Comb(null, ball, ref num, evmerelM, true);
					if (combination == null)
					{
						// With no combination, the whole method returns, so any remaining cubes in
						// the list are not processed.
						return;
					}
					List<string> comb = combination.Pila;
					ListOfHoles listOfHoles2 = null;
					ListOfHoles listOfHoles3 = null;
					for (int k = 0; k < list2.Count; k++)
					{
						listOfHoles2 = null;
						int num2 = this.holes.IndexOf(list2[k]);
						if (num2 >= 0)
						{
							listOfHoles2 = this;
							if (!this.parentCube.childCube.Contains(this.parentCube.F1.cubelist[(int)this.parentCube.F1.currentST][j]))
							{
								this.parentCube.childCube.Add(this.parentCube.F1.cubelist[(int)this.parentCube.F1.currentST][j]);
							}
						}
						else if (this.brothers.Count > 0)
						{
							foreach (ListOfHoles current3 in this.brothers)
							{
								// The index found in a brother's projected points is used directly
								// on that brother's `TutteLeSedi`, so the projection has to keep
								// seat order.
								num2 = this.parentCube.GimmePointsOnTable(current3, this).IndexOf(list2[k]);
								if (num2 >= 0)
								{
									listOfHoles2 = current3;
									if (listOfHoles2.parentCube.childCube.Contains(this.parentCube.F1.cubelist[(int)this.parentCube.F1.currentST][j]))
									{
										break;
									}
									listOfHoles2.parentCube.childCube.Add(this.parentCube.F1.cubelist[(int)this.parentCube.F1.currentST][j]);
									break;
								}
							}
						}
						if (listOfHoles2 == null)
						{
							// A footprint point found on neither this table nor any brother stops
							// the whole method.
							return;
						}
						if (listOfHoles3 == null)
						{
							listOfHoles3 = listOfHoles2;
						}
						else if (listOfHoles2.parentCube.CDoc.name > listOfHoles3.parentCube.CDoc.name)
						{
							listOfHoles3 = listOfHoles2;
						}
						Ball ball2 = listOfHoles2.TutteLeSedi[num2];
						ball2.HPila = num;
						ball2.sizeInSede = evmerelM;
						ball2.Pila.Clear();
						for (int l = 0; l < comb.Count; l++)
						{
							ball2.Pila.Add(new PilaElement(this.parentCube.F1.RemovexQ(comb[l])));
						}
						// Tags the seat with the cube index `j` and gives it a stack rebuilt from
						// the combination.
						ball2.isNMS = j;
						listOfHoles2.NotMovableSedi.Add(ball2);
					}
					if (listOfHoles3 != null && listOfHoles3 != this)
					{
						this.parentCube.F1.cubelist[(int)this.parentCube.F1.currentST][j].Table = listOfHoles3;
						this.parentCube.F1.cubelist[(int)this.parentCube.F1.currentST][j].Parent = listOfHoles3.parentCube.CDoc;
					}
				}
			}
		}
	}
}
		}

		public void CheckBrother()
		{
this.CheckBrother(false);
		}

		/// <summary>
		/// A brother is another table in the current station whose view-rotated Z row matches this
		/// one after truncation to int, and which agrees on containing M5. With `FM` false, the
		/// list is rebuilt and origins must also agree. With `FM` true, matches are only appended,
		/// skipping duplicates.
		/// </summary>
		public void CheckBrother(bool FM)
		{
if (!FM)
{
	this.brothers.Clear();
}
double[] array = new double[3];
double[] array2 = new double[3];
if (!FM)
{
	for (int i = 0; i < 3; i++)
	{
		array[i] = this.O[0] * this.parentCube.CDoc.mview[i] + this.O[1] * this.parentCube.CDoc.mview[i + 4] + this.O[2] * this.parentCube.CDoc.mview[i + 8] + this.parentCube.CDoc.mview[i + 12];
	}
}
foreach (Cube current in this.parentCube.F1.cubelist[(int)this.parentCube.F1.currentST])
{
	foreach (ListOfHoles current2 in current.Out)
	{
		if (current2 != this && (int)this.Mrotated[6] == (int)current2.Mrotated[6] && (int)this.Mrotated[7] == (int)current2.Mrotated[7] && (int)this.Mrotated[8] == (int)current2.Mrotated[8] && current2.SizeOut.Contains(OpenGLForm.BL.M5) == this.SizeOut.Contains(OpenGLForm.BL.M5))
		{
			if (!FM)
			{
				for (int j = 0; j < 3; j++)
				{
					array2[j] = current2.O[0] * current2.parentCube.CDoc.mview[j] + current2.O[1] * current2.parentCube.CDoc.mview[j + 4] + current2.O[2] * current2.parentCube.CDoc.mview[j + 8] + current2.parentCube.CDoc.mview[j + 12];
				}
				// Multiplying by the truncated normal zeroes every axis not along it, so only the
				// rounded offset along the normal is compared. For normal (0,0,1), only Z must
				// match, meaning the two faces are coplanar.
				if (Math.Round(array[0], 1) * (int)this.Mrotated[6] == Math.Round(array2[0], 1) * (int)this.Mrotated[6] && Math.Round(array[1], 1) * (int)this.Mrotated[7] == Math.Round(array2[1], 1) * (int)this.Mrotated[7] && Math.Round(array[2], 1) * (int)this.Mrotated[8] == Math.Round(array2[2], 1) * (int)this.Mrotated[8])
				{
					this.brothers.Add(current2);
				}
			}
			else if (!this.brothers.Contains(current2))
			{
				this.brothers.Add(current2);
			}
		}
	}
}
		}

		/// <summary>
		/// Copies the matrices, `Dist` and `passo`, but shares the `holes` and `holesused` lists by
		/// reference with `ToCopy`. Each seat is rebuilt against this table, with its flags copied.
		/// Tables not on a PALLET get minimum distances of 80.
		/// </summary>
		public ListOfHoles(Cube parentCube_, ListOfHoles ToCopy)
		{
this.parentCube = parentCube_;
if (this.parentCube != null && this.parentCube.Type != TableType.PALLET)
{
	this.min_distance_setted = (this.min_distance = 80.0);
}
this.type = ToCopy.type;
this.M_ = new double[9];
this.O_ = new double[3];
for (int i = 0; i < 3; i++)
{
	this.O_[i] = ToCopy.O_[i];
}
for (int i = 0; i < 9; i++)
{
	this.M_[i] = ToCopy.M_[i];
}
if (ToCopy.TrasformMat != null)
{
	this.TrasformMat = new double[16];
	for (int i = 0; i < 16; i++)
	{
		this.TrasformMat[i] = ToCopy.TrasformMat[i];
	}
}
this.Dist = new double[2];
this.Dist[0] = ToCopy.Dist[0];
this.Dist[1] = ToCopy.Dist[1];
this.passo = ToCopy.passo;
this.holes = ToCopy.holes;
if (this.holes.Count == 0)
{
	MessageBox.Show("0 HOLES");
}
foreach (Ball current in ToCopy.TutteLeSedi)
{
	Ball ball = new Ball(this, current);
	ball.isRequired = current.isRequired;
	ball.TagStaffaggio = current.TagStaffaggio;
	ball.RingRequired = current.RingRequired;
	ball.isOnStock = current.isOnStock;
	ball.isExtraStep = current.isExtraStep;
	ball.isThirdPoint = current.isThirdPoint;
	ball.DiamRod = current.DiamRod;
	// The four `ExtraStepDelta` values are copied only for extra-step or third-point seats.
	if (ball.isExtraStep || ball.isThirdPoint)
	{
		for (int j = 0; j < 4; j++)
		{
			ball.ExtraStepDelta[j] = current.ExtraStepDelta[j];
		}
	}
	this.TutteLeSedi.Add(ball);
}
this.holesused = ToCopy.holesused;
this.SizeIn.AddRange(ToCopy.SizeIn);
this.SizeOut.AddRange(ToCopy.SizeOut);
this.possSedi = new Sedi();
this.pixelArray = new double[1];
this.brothers.Clear();
this.Mrotated16_ = null;
this.M16_ = null;
this.disableMinD = false;
this.LockedH = false;
// Keeps `Vertical` only for M16 or M24 tables whose rotated Z component is below 0.9 in magnitude.
// `parentCube` must be non-null whenever those sizes are present.
if ((this.SizeOut.Contains(OpenGLForm.BL.M16) || this.SizeOut.Contains(OpenGLForm.BL.M24)) && this.parentCube.CDoc.Compo != null && Math.Abs(this.Mrotated[8]) < 0.9)
{
	this.Vertical = ToCopy.Vertical;
}
else
{
	this.Vertical = false;
}
this.max_distance_setted = 0.0;
		}

		/// <summary>
		/// Leaves the matrices zeroed and `SizeOut` empty, so `AddHole` needs sizes added before
		/// use.
		/// </summary>
		public ListOfHoles(Cube parentCube_)
		{
this.parentCube = parentCube_;
if (this.parentCube != null && this.parentCube.Type != TableType.PALLET)
{
	this.min_distance_setted = (this.min_distance = 80.0);
}
this.M_ = new double[9];
this.O_ = new double[3];
this.Dist = new double[2];
this.holes.Clear();
this.holesused.Clear();
this.possSedi = new Sedi();
this.NotMovableSedi.Clear();
this.brothers.Clear();
this.pixelArray = new double[1];
this.Mrotated16_ = new double[16];
this.M16_ = new double[16];
this.disableMinD = false;
this.LockedH = false;
this.Vertical = false;
this.max_distance_setted = 0.0;
		}

		/// <summary>
		/// `X`, `Y` and `Z` become the rows of `M_`. `Dist` starts at the largest float value.
		/// </summary>
		public ListOfHoles(Cube parentCube_, int Type, double[] o, int[] X, int[] Y, int[] Z, int Passo, List<EvmerelM> szs)
		{
this.parentCube = parentCube_;
if (this.parentCube != null && this.parentCube.Type != TableType.PALLET)
{
	this.min_distance_setted = (this.min_distance = 80.0);
}
this.type = Type;
this.M_ = new double[9];
this.O_ = new double[3];
this.Dist = new double[2];
this.Dist[0] = (this.Dist[1] = 3.4028234663852886E+38);
this.O_[0] = o[0];
this.O_[1] = o[1];
this.O_[2] = o[2];
this.M_[0] = (double)X[0];
this.M_[1] = (double)X[1];
this.M_[2] = (double)X[2];
this.M_[3] = (double)Y[0];
this.M_[4] = (double)Y[1];
this.M_[5] = (double)Y[2];
this.M_[6] = (double)Z[0];
this.M_[7] = (double)Z[1];
this.M_[8] = (double)Z[2];
this.passo = Passo;
this.holes.Clear();
this.holesused.Clear();
this.possSedi = new Sedi();
this.NotMovableSedi.Clear();
this.SizeIn.AddRange(szs);
this.SizeOut.AddRange(szs);
// Widens only `SizeOut`, while `SizeIn` keeps the given sizes. M16 adds M12, M24 and M30;
// otherwise M12 adds M16 and M10. M5 adds M4 independently of both.
if (this.SizeOut.Contains(OpenGLForm.BL.M16))
{
	if (!this.SizeOut.Contains(OpenGLForm.BL.M12))
	{
		this.SizeOut.Add(OpenGLForm.BL.M12);
	}
	if (!this.SizeOut.Contains(OpenGLForm.BL.M24))
	{
		this.SizeOut.Add(OpenGLForm.BL.M24);
	}
	if (!this.SizeOut.Contains(OpenGLForm.BL.M30))
	{
		this.SizeOut.Add(OpenGLForm.BL.M30);
	}
}
else if (this.SizeOut.Contains(OpenGLForm.BL.M12))
{
	if (!this.SizeOut.Contains(OpenGLForm.BL.M16))
	{
		this.SizeOut.Add(OpenGLForm.BL.M16);
	}
	if (!this.SizeOut.Contains(OpenGLForm.BL.M10))
	{
		this.SizeOut.Add(OpenGLForm.BL.M10);
	}
}
if (this.SizeOut.Contains(OpenGLForm.BL.M5) && !this.SizeOut.Contains(OpenGLForm.BL.M4))
{
	this.SizeOut.Add(OpenGLForm.BL.M4);
}
this.brothers.Clear();
this.pixelArray = new double[1];
this.Mrotated16_ = new double[16];
this.M16_ = new double[16];
this.disableMinD = false;
this.LockedH = false;
this.Vertical = false;
this.max_distance_setted = 0.0;
		}
	}
}
