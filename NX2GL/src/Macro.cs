/*
 * Builds clamp fixtures in an NX assembly and cuts their seats into the bodies they hold. The
 * static helpers convert between NX positions (origin plus 3x3 orientation) and a flat 16-value
 * matrix, and that matrix also serves as a "|"-separated string. NXClamp either creates a new
 * clamp part from a matched Clamp description or wraps an existing clamp component. It then adds
 * or moves its child components and, for each component stack, subtracts WAVE-linked copies of the
 * component bodies from nearby interfering bodies. Several methods change the NX work part, so
 * callers end with the display part as work part again.
 */
using Any2GL;
using MELNOTOR;
using NX2GL;
using NXOpen;
using NXOpen.Assemblies;
using NXOpen.Features;
using NXOpen.GeometricAnalysis;
using NXOpen.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Features = NXOpen.Features;
using UF = NXOpen.UF;

namespace NX2GL
{
	public class GlobalMembersNXClamp
	{
		private static UF.UFSession nxus = NX2GL_.nxus;

		private static Session nxs = NX2GL_.nxs;

		/// <summary>
		/// Fills mat16, which the caller must size to at least 16 entries. The X, Y and Z axis rows
		/// go in slots 0-2, 4-6 and 8-10, and the origin goes in slots 12-14. Slots 3, 7 and 11 get
		/// 0 and slot 15 gets 1.
		/// </summary>
		public static void getmat16(Point3d origin, Matrix3x3 mat, double[] mat16)
		{
			mat16[0] = mat.Xx;
			mat16[1] = mat.Xy;
			mat16[2] = mat.Xz;
			mat16[3] = 0.0;
			mat16[4] = mat.Yx;
			mat16[5] = mat.Yy;
			mat16[6] = mat.Yz;
			mat16[7] = 0.0;
			mat16[8] = mat.Zx;
			mat16[9] = mat.Zy;
			mat16[10] = mat.Zz;
			mat16[11] = 0.0;
			mat16[12] = origin.X;
			mat16[13] = origin.Y;
			mat16[14] = origin.Z;
			mat16[15] = 1.0;
		}

		/// <summary>
		/// With transpose true, resMat is filled by Clamp.invertMatrix, so the caller's array must
		/// already exist. Otherwise resMat is replaced by the freshly built array. Only the string
		/// has its translation scaled: with scale 1000, an origin X of 0.5 is written as 500, while
		/// resMat[12] stays 0.5.
		/// </summary>
		public static void getMatrixString(Point3d origin, Matrix3x3 mat, bool transpose, ref double[] resMat, ref string matrixString, double scale)
		{
			double[] array = new double[16];
			getmat16(origin, mat, array);
			if (transpose)
			{
				Clamp.invertMatrix(array, resMat);
			}
			else
			{
				resMat = array;
			}
			matrixString = resMat[0].ToString();
			for (int i = 1; i < 16; i++)
			{
				matrixString = matrixString + "|" + (resMat[i] * ((i == 12 || i == 13 || i == 14) ? scale : 1.0)).ToString();
			}
		}

		/// <summary>
		/// Reverses getmat16 and the scaling of getMatrixString. Slots 3, 7, 11 and 15 are ignored,
		/// and the translation is divided by scale. For example, 500 with scale 1000 gives an
		/// origin coordinate of 0.5.
		/// </summary>
		public static void getPointMat(double[] mat16, ref Point3d origin, ref Matrix3x3 mat, double scale)
		{
			mat.Xx = mat16[0];
			mat.Xy = mat16[1];
			mat.Xz = mat16[2];
			mat.Yx = mat16[4];
			mat.Yy = mat16[5];
			mat.Yz = mat16[6];
			mat.Zx = mat16[8];
			mat.Zy = mat16[9];
			mat.Zz = mat16[10];
			origin.X = mat16[12] / scale;
			origin.Y = mat16[13] / scale;
			origin.Z = mat16[14] / scale;
		}

		/// <summary>
		/// Compares the component's current 16 values with matrix, treating a difference that
		/// rounds to zero at 8 decimals as equal. It moves the instance only when some entry
		/// differs.
		/// </summary>
		public static void RepositionComponent(Component C, double[] matrix, double scale)
		{
			Point3d origin = default(Point3d);
			Matrix3x3 mat = default(Matrix3x3);
			C.GetPosition(out origin, out mat);
			double[] array = new double[16];
			getmat16(origin, mat, array);
			bool flag = false;
			int num = 0;
			while (num < 16)
			{
				if (Math.Round(array[num] - matrix[num], 8) == 0.0)
				{
					num++;
					continue;
				}
				flag = true;
				break;
			}
			if (flag)
			{
				// RepositionInstance takes the origin divided by scale and a 6-value orientation
				// made of the X axis row followed by the Y axis row.
				double[] array2 = new double[3];
				double[] array3 = new double[6];
				for (int i = 0; i < 3; i++)
				{
					array3[i] = matrix[i];
					array3[3 + i] = matrix[4 + i];
					array2[i] = matrix[12 + i] / scale;
				}
				nxus.Assem.RepositionInstance(nxus.Assem.AskInstOfPartOcc(C.Tag), array2, array3);
			}
		}

		/// <summary>
		/// The check runs between an invisible undo mark and an undo back to it, so nothing it
		/// creates stays in the model. It stops at the first interfering face pair.
		/// </summary>
		public static bool ExistInterference(Body B1, Body B2)
		{
			Session.UndoMarkId markId = nxs.SetUndoMark(Session.MarkVisibility.Invisible, "Interference");
			SimpleInterference simpleInterference = nxs.Parts.Display.AnalysisManager.CreateSimpleInterferenceObject();
			simpleInterference.InterferenceType = SimpleInterference.InterferenceMethod.InterferenceSolid;
			simpleInterference.FaceInterferenceType = SimpleInterference.FaceInterferenceMethod.FirstPairOnly;
			nxs.SetUndoMarkName(markId, "Simple Interference Dialog");
			simpleInterference.FirstBody.Value = B1;
			simpleInterference.SecondBody.Value = B2;
			SimpleInterference.Result result = simpleInterference.PerformCheck();
			simpleInterference.Destroy();
			Macro.g_f_f("RES=" + result + "  " + B1.OwningPart.FullPath + "  " + B2.OwningPart.FullPath);
			nxs.UndoToMark(markId, "Interference");
			// A check that cannot be performed counts as interference, as does contact of only
			// edges or faces.
			return result == SimpleInterference.Result.InterferenceExists || result == SimpleInterference.Result.OnlyEdgesOrFacesInterfere || result == SimpleInterference.Result.CannotPerformCheck;
		}

		/// <summary>
		/// The copy goes into toOcc's prototype part, or into the display part when toOcc is null.
		/// The assembly context is built from fromOcc to toOcc, or to Tag.Null when there is none.
		/// The first body of the new feature is named via its feature and then blanked. On any
		/// exception it logs and returns null.
		/// </summary>
		public static Body CreaLinkedBody(Component fromOcc, Component toOcc, Body body, out Features.Feature LinkedF)
		{
			LinkedF = null;
			Body body2 = null;
			try
			{
				Part part = nxs.Parts.Display;
				if (toOcc != null)
				{
					part = (Part)toOcc.Prototype;
				}
				Tag xf_tag;
				if (toOcc == null)
				{
					nxus.So.CreateXformAssyCtxt(part.Tag, fromOcc.Tag, Tag.Null, out xf_tag);
				}
				else
				{
					nxus.So.CreateXformAssyCtxt(part.Tag, fromOcc.Tag, toOcc.Tag, out xf_tag);
				}
				Tag feature_tag;
				nxus.Wave.CreateLinkedBody(body.Tag, xf_tag, part.Tag, false, out feature_tag);
				nxus.Obj.SetName(feature_tag, "GL_LINKED_BODY");
				LinkedF = (Features.Feature)NXObjectManager.Get(feature_tag);
				body2 = ((BodyFeature)LinkedF).GetBodies()[0];
				body2.Blank();
				return body2;
			}
			catch (System.Exception ex)
			{
				Macro.g_f_f(ex.Message);
				Macro.g_f_f(ex.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Reverses CreaLinkedBody. It reads the link's assembly context and source body, then
		/// resolves the source occurrence relative to toComp, or to the display root when toComp is
		/// null. On failure C and B stay null.
		/// </summary>
		public static void AskLinkedSource(Component toComp, Features.Feature F, out Component C, out Body B)
		{
			C = null;
			B = null;
			try
			{
				nxus.Wave.AskLinkXform(F.Tag, out var xf_tag);
				Tag source_tag;
				nxus.Wave.AskLinkSource(F.Tag, true, out source_tag);
				Tag occ_tag;
				if (toComp != null)
				{
					nxus.So.AskAssyCtxtPartOcc(xf_tag, toComp.Tag, out occ_tag);
				}
				else
				{
					nxus.So.AskAssyCtxtPartOcc(xf_tag, nxs.Parts.Display.ComponentAssembly.RootComponent.Tag, out occ_tag);
				}
				C = (Component)NXObjectManager.Get(occ_tag);
				B = (Body)NXObjectManager.Get(source_tag);
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Subtracts toolBody from targetBody and returns the feature named GL_SUBTRACT. It returns
		/// null when either body is null, when checkMinimum finds no interference, or when the
		/// commit throws.
		/// </summary>
		public static Features.Feature CreaBooleana(string nome, Body toolBody, Body targetBody, bool keepTool, bool checkMinimum)
		{
			NXObject nXObject = null;
			if (targetBody == null || toolBody == null)
			{
				return null;
			}
			try
			{
				// Occurrence bodies are swapped for their prototypes, and the tool's owning part
				// becomes the work part so the builder is created there.
				if (targetBody.IsOccurrence)
				{
					targetBody = (Body)targetBody.Prototype;
				}
				if (toolBody.IsOccurrence)
				{
					toolBody = (Body)toolBody.Prototype;
				}
				if (nxs.Parts.Work != toolBody.OwningPart)
				{
					nxs.Parts.SetWork(toolBody.OwningPart);
				}
				BooleanBuilder booleanBuilder = nxs.Parts.Work.Features.CreateBooleanBuilder(null);
				booleanBuilder.Tolerance = 0.01;
				booleanBuilder.Operation = Features.Feature.BooleanType.Subtract;
				booleanBuilder.CopyTools = keepTool;
				booleanBuilder.Targets.Add(targetBody);
				booleanBuilder.Tools.Add(toolBody);
				if (checkMinimum && !ExistInterference(toolBody, targetBody))
				{
					return null;
				}
				// The mark is deleted right after a successful commit. It only matters if Commit
				// throws.
				Session.UndoMarkId markId = nxs.SetUndoMark(Session.MarkVisibility.Invisible, "Subtract");
				nXObject = booleanBuilder.Commit();
				nxus.Obj.SetName(nXObject.Tag, "GL_SUBTRACT");
				nxs.DeleteUndoMark(markId, null);
				booleanBuilder.Destroy();
			}
			catch (NXException ex)
			{
				Macro.g_f_f(ex.ErrorCode);
				// Error code 670030 is logged without showing a message box. Every other NX error
				// also shows a dialog naming nome.
				if (ex.ErrorCode != 670030)
				{
					MessageBox.Show("Error:  " + ex.Message + "\r\nSubtacting Tool From " + nome, "Error");
					Macro.g_f_f(ex.Message);
					Macro.g_f_f(ex.StackTrace);
				}
			}
			return (Features.Feature)nXObject;
		}
	}
	public class NXClamp : Clamp
	{
		/// <summary>
		/// The part file behind clampCompo. It is created by the first constructor or taken from
		/// the existing component's prototype in the second.
		/// </summary>
		public BasePart clampPart;

		public static Session nxs;

		public static UF.UFSession nxus;

		/// <summary>
		/// Static and reassigned by every Init, so all instances use the display part that was
		/// current at the latest construction.
		/// </summary>
		public static Part Display;

		public Component clampCompo;

		public void Init()
		{
			matrix = new double[16];
			nxs = NX2GL_.nxs;
			nxus = NX2GL_.nxus;
			Display = nxs.Parts.Display;
		}

		private BasePart.Units GetDisplayPartUnits()
		{
			// A unit system of 1 maps to millimetres, and any other value to inches.
			nxus.Part.AskUnits(Display.Tag, out var which_system);
			if (which_system == 1)
			{
				return BasePart.Units.Millimeters;
			}
			return BasePart.Units.Inches;
		}

		/// <summary>
		/// Needs From.matrix scaled the same way as scale, because getPointMat divides the
		/// translation by it.
		/// </summary>
		public NXClamp(Clamp From, string ActiveSet, double scale)
		{
			Init();
			MatchedClamp = From;
			Point3d origin = default(Point3d);
			Matrix3x3 mat = default(Matrix3x3);
			clampName = From.clampName;
			baseName = From.baseName;
			ClampMode = From.ClampMode;
			FaseMacchina = From.FaseMacchina;
			matrixString = From.matrixString;
			GlobalMembersNXClamp.getPointMat(From.matrix, ref origin, ref mat, scale);
			// NewBaseDisplay makes the new part the displayed one. If the plain name fails, names
			// with a numeric suffix 0 to 99 are tried and the first that succeeds is kept.
			nxs.Parts.FileNew();
			PartLoadStatus partLoadStatus = default(PartLoadStatus);
			try
			{
				clampPart = nxs.Parts.NewBaseDisplay(Path.Combine(Path.GetDirectoryName(Display.FullPath), baseName + clampName + ".prt"), GetDisplayPartUnits());
			}
			catch (NXException)
			{
				for (int i = 0; i < 100; i++)
				{
					try
					{
						clampPart = nxs.Parts.NewBaseDisplay(Path.Combine(Path.GetDirectoryName(Display.FullPath), baseName + clampName + i + ".prt"), GetDisplayPartUnits());
						break;
					}
					catch (NXException)
					{
					}
				}
			}
			clampPart.SetAttribute("CLAMP", clampName);
			clampPart.SetAttribute("CLAMPSETNAME", ActiveSet);
			clampPart.SetAttribute("CLAMPMODE", ClampMode);
			if (FaseMacchina)
			{
				clampPart.SetAttribute("FASEMACCHINA", "YES");
			}
			Macro.g_f_f("ClampMode1   " + ClampMode);
			// Returns to the assembly display part before adding the new clamp part to it as a
			// component.
			nxs.Parts.SetDisplay(Display, false, true, out partLoadStatus);
			clampCompo = Display.ComponentAssembly.AddComponent(clampPart, "", baseName + "_" + clampName, origin, mat, -1, out partLoadStatus);
			// Creates or moves child components from MatchedClamp, which this constructor has just
			// set.
			UpdateComponents(scale);
		}

		/// <summary>
		/// Refreshes matrix and matrixString from the component's current position, using the
		/// transpose path with the given scale.
		/// </summary>
		private void UpdateMatrixString(double scale)
		{
			Point3d origin = default(Point3d);
			Matrix3x3 mat = default(Matrix3x3);
			clampCompo.GetPosition(out origin, out mat);
			GlobalMembersNXClamp.getMatrixString(origin, mat, transpose: true, ref matrix, ref matrixString, scale);
		}

		/// <summary>
		/// Wraps a clamp that is already in the assembly. MatchedClamp is not set here, so it must
		/// be assigned before UpdateClampAssembly or UpdateComponents is called.
		/// </summary>
		public NXClamp(Component clampCompo_, string clampName_, string ActiveSet, double scale)
		{
			Init();
			clampName = clampName_;
			clampCompo = clampCompo_;
			UpdateMatrixString(scale);
			if (matrixString == null || matrixString.Length == 0)
			{
				MessageBox.Show("Matrice Nulla");
			}
			OrigBlankStatus = clampCompo.IsBlanked;
			clampPart = (Part)clampCompo.Prototype;
			// The prototype is fully loaded before its children are read, and each child reads
			// back its stored attributes.
			clampPart.LoadThisPartFully();
			if (clampPart.ComponentAssembly.RootComponent != null)
			{
				Component[] children = clampPart.ComponentAssembly.RootComponent.GetChildren();
				foreach (Component nxcompo in children)
				{
					Componenti.Add(new NXComponente(clampCompo_, nxcompo, scale));
					((NXComponente)Componenti[Componenti.Count - 1]).LeggiAttrs();
				}
			}
		}

		/// <summary>
		/// Only components reachable through EvmerelStacks have their seats removed.
		/// </summary>
		public void RimuoviSediClamp()
		{
			foreach (EvmerelStack evmerelStack in EvmerelStacks)
			{
				foreach (NXComponente componente in evmerelStack.Componenti)
				{
					componente.RimuoviSede();
				}
			}
		}

		/// <summary>
		/// Each stack may switch the work part, so the display part is restored at the end.
		/// </summary>
		public void CreaSediClamp(List<BodyNX> BodiesToClamp, BodyNX Stock, bool PropagateHoles)
		{
			foreach (EvmerelStack evmerelStack in EvmerelStacks)
			{
				CreaSediStack(evmerelStack, BodiesToClamp, Stock, PropagateHoles);
			}
			nxs.Parts.SetWork(nxs.Parts.Display);
		}

		/// <summary>
		/// Cuts the seat of component nxc into body B2. BL, DestParts and LF are shared across the
		/// calls for one component so that a linked body can be reused within the same destination
		/// part. It returns early when B2 already has a subtract from this component's linked
		/// feature. It also returns when the component's Pezzo body is more than 20 model units
		/// from B2, or when the TT body does not interfere with it.
		/// </summary>
		public void CreaSedeSuBody(BodyNX B2, NXComponente nxc, ref List<Body> BL, ref List<Part> DestParts, ref List<Features.Feature> LF, ToolType TT)
		{
			Features.Feature feature = null;
			Body body = null;
			double minimum_distance = 0.0;
			double[] array = new double[3];
			double[] array2 = new double[3];
			Features.Feature feature2 = null;
			Macro.g_f_f(B2.bodyPart.FullPath);
			foreach (FeatureSede current in nxc.linkedFL)
			{
				if (current.evmerelCompo == nxc && (BasePart)current.LinkedF.OwningPart == B2.bodyPart)
				{
					feature2 = current.LinkedF;
					foreach (Booleana booleana in current.Booleane)
					{
						if (booleana.TargetBody == B2)
						{
							return;
						}
					}
				}
			}
			nxus.Modl.AskMinimumDist(nxc.NXComponentBody(ToolType.Pezzo).Tag, B2.B.Tag, 0, null, 0, null, out minimum_distance, array, array2);
			if (minimum_distance > 20.0)
			{
				return;
			}
			Macro.g_f_f("1");
			if (!GlobalMembersNXClamp.ExistInterference(nxc.NXComponentBody(TT), B2.B))
			{
				return;
			}
			Macro.g_f_f("2");
			Session.UndoMarkId markId = nxs.SetUndoMark(Session.MarkVisibility.Invisible, "GLSede");
			// There are three cases. A new linked body is made when this component has no linked
			// body yet for B2's part. An existing linked feature is reused, after its first
			// subtract is switched to keep tools so its body survives for this cut. Otherwise a
			// body in BL is picked by matching owning component.
			if ((BL.Count == 0 || !DestParts.Contains(B2.bodyPart)) && feature2 == null)
			{
				body = GlobalMembersNXClamp.CreaLinkedBody(nxc.compoInAss, B2.B.OwningComponent, nxc.NXProtoBody(TT), out feature);
				LF.Add(feature);
				BL.Add(body);
			}
			else if (feature2 != null)
			{
				if (feature2.GetChildren().Length > 0)
				{
					BooleanBuilder booleanBuilder = ((Part)feature2.OwningPart).Features.CreateBooleanBuilder((BooleanFeature)feature2.GetChildren()[0]);
					if (!booleanBuilder.CopyTools)
					{
						booleanBuilder.CopyTools = true;
						booleanBuilder.Commit();
						Features.Feature[] array3 = ((Part)feature2.OwningPart).Features.ToArray();
						array3[array3.Length - 1].MakeCurrentFeature();
					}
					booleanBuilder.Destroy();
				}
				body = ((BodyFeature)feature2).GetBodies()[0];
			}
			else
			{
				foreach (Body item in BL)
				{
					if (item.OwningComponent == B2.B.OwningComponent)
					{
						body = item;
					}
				}
			}
			DestParts.Add(B2.bodyPart);
			Macro.g_f_f(nxc.compoInAss.DisplayName + "  3");
			// The keepTool argument is true here, since B2 has already been dereferenced. The tool
			// is therefore kept, and HideLastTool later turns that off on the last subtract.
			Features.Feature feature3 = GlobalMembersNXClamp.CreaBooleana(nxc.compoInAss.DisplayName, body, B2.B, B2 != null, checkMinimum: false);
			Macro.g_f_f(nxc.compoInAss.DisplayName + "  4");
			// A failed subtract undoes everything since the GLSede mark. A linked feature created
			// in this call is also dropped from LF and BL.
			if (feature3 == null)
			{
				Macro.g_f_f(nxc.compoInAss.DisplayName + "  5");
				nxs.UndoToMark(markId, "GLSede");
				if (feature != null)
				{
					LF.Remove(feature);
					BL.Remove(body);
				}
			}
		}

		/// <summary>
		/// Components are processed in reverse stack order, and the order is restored at the end.
		/// The first processed component uses its ToolLast body and later ones use ToolPre.
		/// DestParts is cleared per component, so each component gets its own linked body per
		/// destination part. Components whose P is null are skipped, with the warning shown only
		/// once.
		/// </summary>
		public void CreaSediStack(EvmerelStack BS2, List<BodyNX> BodiesToClamp, BodyNX Stock, bool PropagateHoles)
		{
			List<Features.Feature> list = new List<Features.Feature>();
			List<Part> list2 = new List<Part>();
			ToolType toolType = ToolType.ToolLast;
			List<Body> bL = new List<Body>();
			BS2.Componenti.Reverse();
			bool flag = false;
			foreach (NXComponente item in BS2.Componenti)
			{
				list2.Clear();
				if (item.P == null)
				{
					if (!flag)
					{
						MessageBox.Show("Please Open Clamp Components\r\n" + item.Name, "Warning");
					}
					flag = true;
					continue;
				}
				foreach (BodyNX item2 in BodiesToClamp)
				{
					CreaSedeSuBody(item2, item, ref bL, ref list2, ref list, toolType);
				}
				// The stock is cut only when holes are propagated or the clamp mode is "1".
				if (Stock != null && (PropagateHoles || ClampMode == "1"))
				{
					CreaSedeSuBody(Stock, item, ref bL, ref list2, ref list, toolType);
				}
				nxs.Parts.Display.ComponentAssembly.ReplaceReferenceSetInOwners("MODEL", new Component[] { item.compoInAss });
				// Null entries come from CreaLinkedBody failures and must be removed before
				// HideLastTool dereferences each feature.
				while (list.Contains(null))
				{
					list.Remove(null);
				}
				toolType = ToolType.ToolPre;
			}
			foreach (Features.Feature item3 in list)
			{
				HideLastTool(item3);
			}
			BS2.Componenti.Reverse();
			if (nxs.Parts.Work != nxs.Parts.Display)
			{
				nxs.Parts.SetWork(nxs.Parts.Display);
			}
		}

		/// <summary>
		/// Edits the last child subtract of linked feature lF so that it no longer copies the tool,
		/// letting that final cut consume the linked body. It does nothing when the feature has no
		/// children.
		/// </summary>
		public void HideLastTool(Features.Feature lF)
		{
			Features.Feature[] children = lF.GetChildren();
			if (children.Length <= 0)
			{
				return;
			}
			if (nxs.Parts.Work != lF.OwningPart)
			{
				nxs.Parts.SetWork(lF.OwningPart);
			}
			BooleanBuilder booleanBuilder = ((Part)lF.OwningPart).Features.CreateBooleanBuilder((BooleanFeature)children[children.Length - 1]);
			if (booleanBuilder.CopyTools)
			{
				Macro.g_f_f("AAAAAAAAAAAAAAAA");
				booleanBuilder.CopyTools = false;
				booleanBuilder.Commit();
				Features.Feature[] array = ((Part)lF.OwningPart).Features.ToArray();
				// After the edit commits, the newest feature in the part is made current.
				array[array.Length - 1].MakeCurrentFeature();
			}
			booleanBuilder.Destroy();
		}

		/// <summary>
		/// Brings the clamp in line with MatchedClamp. It moves the clamp component, then deletes
		/// components marked Remove after removing their seats. It drops them from Componenti and
		/// every stack, adds or moves components, and finally rebuilds the stacks.
		/// </summary>
		public void UpdateClampAssembly(double scale)
		{
			clampPart.SetAttribute("CLAMPMODE", ClampMode);
			if (FaseMacchina)
			{
				clampPart.SetAttribute("FASEMACCHINA", "YES");
			}
			Macro.g_f_f("ClampMode3   " + ClampMode);
			GlobalMembersNXClamp.RepositionComponent(clampCompo, MatchedClamp.matrix, scale);
			UpdateMatrixString(scale);
			List<NXComponente> list = new List<NXComponente>();
			List<NXObject> list2 = new List<NXObject>();
			foreach (NXComponente componente in Componenti)
			{
				if (componente.OP == ComponentOperation.Remove)
				{
					componente.RimuoviSede();
					list2.Add(componente.compoInAss);
					list.Add(componente);
				}
			}
			if (list2.Count > 0)
			{
				Session.UndoMarkId markId = nxs.SetUndoMark(Session.MarkVisibility.Invisible, "Delete");
				nxs.UpdateManager.AddToDeleteList(list2.ToArray());
				// Delete notification is switched off before the update so that the delete runs
				// without prompting.
				bool notifyOnDelete = nxs.Preferences.Modeling.NotifyOnDelete;
				nxs.Preferences.Modeling.NotifyOnDelete = false;
				nxs.UpdateManager.DoUpdate(markId);
			}
			foreach (NXComponente item in list)
			{
				Componenti.Remove(item);
				foreach (EvmerelStack evmerelStack in EvmerelStacks)
				{
					if (evmerelStack.Componenti.Contains(item))
					{
						evmerelStack.Componenti.Remove(item);
					}
				}
			}
			UpdateComponents(scale);
			CreaEvmerelStacks();
		}

		/// <summary>
		/// Only Add and Move operations are handled. Adds without a file name are skipped. Each add
		/// goes into the clamp part with the MODEL reference set, and a failed add is logged
		/// without stopping the loop. Moves assume MatchedEvmerel is an NXComponente and update its
		/// position, matrix string and stored attributes.
		/// </summary>
		public void UpdateComponents(double scale)
		{
			Point3d origin = default(Point3d);
			Matrix3x3 mat = default(Matrix3x3);
			PartLoadStatus partLoadStatus = default(PartLoadStatus);
			foreach (Any2GL.Componente componente in MatchedClamp.Componenti)
			{
				if (componente.OP == ComponentOperation.Add)
				{
					if (componente.fileName == null)
					{
						continue;
					}
					GlobalMembersNXClamp.getPointMat(componente.compoMat, ref origin, ref mat, scale);
					try
					{
						Componenti.Add(new NXComponente(clampCompo, clampPart.ComponentAssembly.AddComponent(componente.fileName, "MODEL", componente.Name, origin, mat, -1, out partLoadStatus), scale));
						((NXComponente)Componenti[Componenti.Count - 1]).SizeM = componente.SizeM;
						((NXComponente)Componenti[Componenti.Count - 1]).minDist = componente.minDist;
						((NXComponente)Componenti[Componenti.Count - 1]).ExtraString = componente.ExtraString;
						((NXComponente)Componenti[Componenti.Count - 1]).SettaAttrs();
					}
					catch (System.Exception ex)
					{
						Macro.g_f_f(ex.Message);
					}
				}
				else if (componente.OP == ComponentOperation.Move)
				{
					GlobalMembersNXClamp.RepositionComponent(((NXComponente)componente.MatchedEvmerel).compoInClamp, componente.compoMat, scale);
					((NXComponente)componente.MatchedEvmerel).UpdateMatrixString(scale);
					componente.MatchedEvmerel.SizeM = componente.SizeM;
					componente.MatchedEvmerel.minDist = componente.minDist;
					componente.MatchedEvmerel.ExtraString = componente.ExtraString;
					((NXComponente)componente.MatchedEvmerel).SettaAttrs();
				}
			}
		}
	}
	/// <summary>
	/// Records one subtract feature together with the body it cut, which CreaSedeSuBody checks to
	/// avoid cutting the same body twice.
	/// </summary>
	public class Booleana
	{
		public Features.Feature boolFeat;

		public BodyNX TargetBody;

		public Booleana(Features.Feature F, BodyNX TargetBody_)
		{
			boolFeat = F;
			TargetBody = TargetBody_;
		}
	}
	/// <summary>
	/// Links a linked-body feature to the component it was copied from. It also holds the subtract
	/// features made with that feature as tool.
	/// </summary>
	public class FeatureSede
	{
		public Features.Feature LinkedF;

		public NXComponente evmerelCompo;

		public List<Booleana> Booleane = new List<Booleana>();

		public FeatureSede(Features.Feature F, NXComponente C)
		{
			LinkedF = F;
			evmerelCompo = C;
		}
	}
}
