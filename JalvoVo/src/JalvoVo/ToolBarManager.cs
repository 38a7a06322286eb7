/*
 * Persists the form's settings and its toolbar layout between runs as binary-serialized files
 * under OpenGLForm.WritingPath. SaveSettings copies form fields into a SavedSettings object and
 * writes GuideLine.sett, and LoadSettings reads that file back through SettingsTypeBinder. When
 * the file is missing, LoadSettings applies defaults and writes them. Save records every ToolStrip
 * in the container's four panels, sorts the records by row then column, and writes TB.loc. Load
 * reads that list, moves strips out of the top panel into their saved panels, then re-adds each
 * panel's strips in saved order with saved visibility and location.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace JalvoVo
{
    /// <summary>
    /// Snapshot of form state written to GuideLine.sett. BinaryFormatter stores these fields by
    /// name and type, so changing them changes how files written earlier are read.
    /// </summary>
    [Serializable()]
    public class SavedSettings
    {
        /// <summary>
        /// Holds BestSizeCombo.SelectedIndex plus one. A combo with no selection (-1) is saved as
        /// 0, and LoadSettings maps 0 to index 4. For example, index 2 is saved as 3 and restored
        /// as 2.
        /// </summary>
        public int indexCombo = -1;
        public bool ShowWarning;
        public bool machineChecked = true;
        public double distancetoFloor;                
        /// <summary>
        /// Copied from and back to the form's interferenceclearance. LoadSettings falls back to 0.3
        /// only if that assignment throws.
        /// </summary>
        public double interfCle;
        public MouseButtons MousePanCombination_;
        public MouseButtons MouseRotateCombination_;
        public MouseButtons MouseZoomCombination_;
        public Keys MousePanCombinationMod_;
        public Keys MouseRotateCombinationMod_;
        public Keys MouseZoomCombinationMod_;
        public Boolean OnlyComponent;
        /// <summary>
        /// Reads everything from the given form, except OnlyComponent, which comes from the static
        /// OpenGLForm.onlyownedcomponent shared by all forms.
        /// </summary>
        public SavedSettings(OpenGLForm F1)
        {
            this.ShowWarning = F1.ShowWarning;
            this.machineChecked = F1.machineChecked;            
            this.distancetoFloor = 0;
            this.interfCle = F1.interferenceclearance;
            this.MousePanCombination_       = F1.MousePanCombination;
            this.MouseRotateCombination_    = F1.MouseRotateCombination;
            this.MouseZoomCombination_      = F1.MouseZoomCombination;
            this.MousePanCombinationMod_    = F1.MousePanCombinationModifier;
            this.MouseRotateCombinationMod_ = F1.MouseRotateCombinationmodifier;
            this.MouseZoomCombinationMod_   = F1.MouseZoomCombinationmodifier;
            this.OnlyComponent = OpenGLForm.onlyownedcomponent;
            this.indexCombo = F1.BestSizeCombo.SelectedIndex+1;
        }
    }

    /// <summary>
    /// Set as the Binder of the formatters in LoadSettings and Load, so it resolves each type named
    /// in the stream. A rejected type raises SerializationException, which those callers' catch
    /// blocks turn into defaults or an early return.
    /// </summary>
    internal sealed class SettingsTypeBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Builds an assembly-qualified name from the two parts. A name that can't be resolved
            // gives null and is rejected the same way as a type IsAllowed refuses.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Unexpected type in settings file: " + typeName);
            }
            return type;
        }

        /// <summary>
        /// Accepts primitives, enums (so MouseButtons and Keys), string, Point, any type from the
        /// assembly that defines SavedSettings, and arrays or List&lt;T&gt; whose element type
        /// passes the same test.
        /// </summary>
        private static bool IsAllowed(Type type)
        {
            // Arrays are judged by their element type, recursively: int[] passes, while object[]
            // fails because object matches no rule.
            if (type.IsArray) return IsAllowed(type.GetElementType());
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Point)) return true;
            if (type.Assembly == typeof(SavedSettings).Assembly) return true;
            // List<> is the only generic definition from outside this assembly that is allowed.
            // List<ToolStripSettings> passes when ToolStripSettings belongs to this assembly.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsAllowed(type.GetGenericArguments()[0]);
            }
            return false;
        }
    }
    
    public static class ToolBarManager
    {
        /// <summary>
        /// Row-major order: Y first, then X. For example, (50,0) sorts before (0,25) because 0 &lt;
        /// 25. At equal Y the smaller X comes first, and identical locations compare as 0.
        /// </summary>
        private static int SortTBar(ToolStripSettings T1, ToolStripSettings T2)
        {
            if (T1.Location.Y > T2.Location.Y) return 1;
            if (T1.Location.Y < T2.Location.Y) return -1;
            if (T1.Location.Y == T2.Location.Y && T1.Location.X < T2.Location.X) return -1;
            if (T1.Location.Y == T2.Location.Y && T1.Location.X > T2.Location.X) return 1;
            return 0;
        }
        
        /// <summary>
        /// FileMode.Create replaces any existing file. Any exception from opening or writing is
        /// caught and nothing more happens, so the caller gets no signal either way.
        /// </summary>
        public static void SaveSettings(OpenGLForm F1)
        {
            SavedSettings SS = new SavedSettings(F1);
            IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            try
            {
                // FileShare.None keeps other opens of the file out while it is being written.
                Stream stream = new FileStream(Path.Combine(OpenGLForm.WritingPath, "GuideLine.sett"), FileMode.Create, FileAccess.Write, FileShare.None);
                if (stream.CanWrite)
                {
                    formatter.Serialize(stream, SS);
                }
                stream.Close();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Has three outcomes. A missing file gets defaults, which are then written. An unreadable
        /// file gets the same defaults, but nothing is written. A readable file has its fields
        /// copied one by one, each with its own fallback.
        /// </summary>
        public static void LoadSettings(OpenGLForm F1)
        {
            if (File.Exists(Path.Combine(OpenGLForm.WritingPath, "GuideLine.sett")) == false)
            {
                F1.MousePanCombination            = MouseButtons.Right | MouseButtons.Middle;
                F1.MouseZoomCombination           = MouseButtons.Left | MouseButtons.Middle;
                F1.MouseRotateCombination         = MouseButtons.Middle;
                F1.MouseZoomCombinationmodifier   = Keys.None;
                F1.MouseRotateCombinationmodifier = Keys.None;
                F1.MousePanCombinationModifier    = Keys.None;
                // Default selection is index 4, the same value used by every fallback below.
                F1.BestSizeCombo.SelectedIndex = 4;
                F1.machineChecked = true;
                // Writes a file holding these defaults so the next start takes the read path.
                // ShowWarning and interferenceclearance are saved as the form currently holds
                // them.
                SaveSettings(F1);
                return;
            }
            else
            {
                // A corrupt file, or one naming a type the binder rejects, gets the same defaults
                // as a missing file.
                IFormatter formatter  = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new SettingsTypeBinder() };
                SavedSettings SS;
                try
                {
                    using (Stream stream         = new FileStream(Path.Combine(OpenGLForm.WritingPath, "GuideLine.sett"), FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // A stream whose root object is not a SavedSettings throws
                        // InvalidCastException here, which the catch below handles like any read
                        // failure.
                        SS = (SavedSettings)formatter.Deserialize(stream);
                    }
                }
                catch (Exception ex)
                {
                    // Same defaults as the missing-file branch, but nothing is written, so the
                    // unreadable file stays in place until SaveSettings next runs.
                    F1.MousePanCombination            = MouseButtons.Right | MouseButtons.Middle;
                    F1.MouseZoomCombination           = MouseButtons.Left | MouseButtons.Middle;
                    F1.MouseRotateCombination         = MouseButtons.Middle;
                    F1.MouseZoomCombinationmodifier   = Keys.None;
                    F1.MouseRotateCombinationmodifier = Keys.None;
                    F1.MousePanCombinationModifier    = Keys.None;
                    F1.BestSizeCombo.SelectedIndex = 4;
                    F1.machineChecked = true;
                    return;
                }
                // Each copy sits in its own try, so a setter that throws only resets that one
                // value and the rest are still applied.
                try
                {
                    F1.ShowWarning = SS.ShowWarning;
                }
                catch (Exception ex)
                {
                    F1.ShowWarning = true;
                }
                try
                {
                    F1.machineChecked = SS.machineChecked;
                }
                catch (Exception ex)
                {
                    F1.machineChecked = true;
                }
                try
                {
                    F1.interferenceclearance = SS.interfCle;
                }
                catch (Exception ex)
                {
                    F1.interferenceclearance = 0.3;
                }
                try
                {
                    // MouseButtons.None is 0, which is also the value of an unset field. Any
                    // combination equal to None falls back to the default for that action.
                    if (SS.MousePanCombination_ != MouseButtons.None)
                    {
                        F1.MousePanCombination = SS.MousePanCombination_;
                    }
                    else
                    {
                        F1.MousePanCombination = MouseButtons.Right | MouseButtons.Middle;
                    }

                    if (SS.MouseZoomCombination_ != MouseButtons.None)
                    {
                        F1.MouseZoomCombination = SS.MouseZoomCombination_;
                    }
                    else
                    {
                        F1.MouseZoomCombination = MouseButtons.Left | MouseButtons.Middle;
                    }

                    if (SS.MouseRotateCombination_ != MouseButtons.None)
                    {
                        F1.MouseRotateCombination = SS.MouseRotateCombination_;
                    }
                    else
                    {
                        F1.MouseRotateCombination = MouseButtons.Middle;
                    }

                    // Modifiers are copied as stored. Keys.None is a valid value and means no
                    // modifier.
                    F1.MouseZoomCombinationmodifier   = SS.MouseZoomCombinationMod_;
                    F1.MouseRotateCombinationmodifier = SS.MouseRotateCombinationMod_;
                    F1.MousePanCombinationModifier    = SS.MousePanCombinationMod_;

                    // Maps the rotate buttons to a number. Middle alone with no modifier gives 0.
                    // Middle plus one other button, or Right alone, gives 1. Left+Right, with or
                    // without Middle, gives 2. Any other case leaves the previous value; for
                    // example Middle with a modifier, or Left alone.
                    if (F1.MouseRotateCombination == MouseButtons.Middle && F1.MouseRotateCombinationmodifier == Keys.None)
                    {
                        F1.MouseRotateCombinationValue = 0;
                    }
                    else if (F1.MouseRotateCombination == (MouseButtons.Left | MouseButtons.Middle))
                    {
                        F1.MouseRotateCombinationValue = 1;
                    }
                    else if (F1.MouseRotateCombination == (MouseButtons.Right | MouseButtons.Middle))
                    {
                        F1.MouseRotateCombinationValue = 1;
                    }
                    else if (F1.MouseRotateCombination == (MouseButtons.Left | MouseButtons.Right))
                    {
                        F1.MouseRotateCombinationValue = 2;
                    }
                    else if (F1.MouseRotateCombination == (MouseButtons.Left | MouseButtons.Right | MouseButtons.Middle))
                    {
                        F1.MouseRotateCombinationValue = 2;
                    }
                    else if (F1.MouseRotateCombination == MouseButtons.Right)
                    {
                        F1.MouseRotateCombinationValue = 1;
                    }

                    // Pan mapping ignores the modifier. Middle gives 0, Right alone gives 1,
                    // Left+Middle or Right+Middle gives 2, and Left+Right with or without Middle
                    // gives 3. With the default Right|Middle the result is 2.
                    if (F1.MousePanCombination == (MouseButtons.Middle))
                    {
                        F1.MousePanCombinationValue = 0;
                    }
                    else if (F1.MousePanCombination == (MouseButtons.Left | MouseButtons.Middle))
                    {
                        F1.MousePanCombinationValue = 2;
                    }
                    else if (F1.MousePanCombination == (MouseButtons.Right | MouseButtons.Middle))
                    {
                        F1.MousePanCombinationValue = 2;
                    }
                    else if (F1.MousePanCombination == (MouseButtons.Left | MouseButtons.Right))
                    {
                        F1.MousePanCombinationValue = 3;
                    }
                    else if (F1.MousePanCombination == (MouseButtons.Left | MouseButtons.Right | MouseButtons.Middle))
                    {
                        F1.MousePanCombinationValue = 3;
                    }
                    else if (F1.MousePanCombination == MouseButtons.Right)
                    {
                        F1.MousePanCombinationValue = 1;
                    }

                    // Zoom mapping: Middle gives 0. Left+Middle, Right+Middle and Right alone give
                    // 1. Left+Right with or without Middle gives 2. Unlisted combinations keep the
                    // earlier value.
                    if (F1.MouseZoomCombination == (MouseButtons.Middle))
                    {
                        F1.MouseZoomCombinationValue = 0;
                    }
                    else if (F1.MouseZoomCombination == (MouseButtons.Left | MouseButtons.Middle))
                    {
                        F1.MouseZoomCombinationValue = 1;
                    }
                    else if (F1.MouseZoomCombination == (MouseButtons.Right | MouseButtons.Middle))
                    {
                        F1.MouseZoomCombinationValue = 1;
                    }
                    else if (F1.MouseZoomCombination == (MouseButtons.Left | MouseButtons.Right))
                    {
                        F1.MouseZoomCombinationValue = 2;
                    }
                    else if (F1.MouseZoomCombination == (MouseButtons.Left | MouseButtons.Right | MouseButtons.Middle))
                    {
                        F1.MouseZoomCombinationValue = 2;
                    }
                    else if (F1.MouseZoomCombination == MouseButtons.Right)
                    {
                        F1.MouseZoomCombinationValue = 1;
                    }

                }
                catch (Exception ex)
                {
                    // Any throw while applying buttons, modifiers or the derived values resets
                    // buttons and modifiers to the missing-file defaults and assigns derived
                    // values directly.
                    F1.MousePanCombination              = MouseButtons.Right | MouseButtons.Middle;
                    F1.MouseZoomCombination             = MouseButtons.Left | MouseButtons.Middle;
                    F1.MouseRotateCombination           = MouseButtons.Middle;
                    F1.MouseZoomCombinationmodifier     = Keys.None;
                    F1.MouseRotateCombinationmodifier   = Keys.None;
                    F1.MousePanCombinationModifier      = Keys.None;
                    F1.MouseRotateCombinationValue      = 0;
                    F1.MousePanCombinationValue         = 1;
                    F1.MouseRotateCombinationValue      = 1;
                }
                try
                {
                    // onlyownedcomponent is static, so this setting applies to OpenGLForm as a
                    // whole rather than to F1 alone.
                    OpenGLForm.onlyownedcomponent = SS.OnlyComponent;
                }
                catch (Exception ex)
                {
                    OpenGLForm.onlyownedcomponent = false;
                }
                try
                {
                    // Undoes the +1 offset added by SavedSettings. A stored value of 0 or less
                    // selects index 4. An index beyond the combo's items makes the SelectedIndex
                    // setter throw ArgumentOutOfRangeException, and the catch then selects 4.
                    if (SS.indexCombo > 0)
                    {                        
                        F1.BestSizeCombo.SelectedIndex = SS.indexCombo - 1;
                    }
                    else
                    {                        
                        F1.BestSizeCombo.SelectedIndex = 4;
                    }
                }
                catch (Exception ex)
                {                    
                    F1.BestSizeCombo.SelectedIndex = 4;
                }
            }
        }

        /// <summary>
        /// Without TB.loc the current layout is left as it is.
        /// </summary>
        public static void Load(ToolStripContainer mToolbars)
        {      
            if (File.Exists(Path.Combine(OpenGLForm.WritingPath, "TB.loc")) == false) return;
            IFormatter formatter     = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new SettingsTypeBinder() };
            // The list was sorted by SortTBar before saving, and splitting it by panel below keeps
            // that order within each panel. An unreadable file leaves the current layout.
            List<ToolStripSettings> tsSettings;
            try
            {
                using (Stream stream            = new FileStream(Path.Combine(OpenGLForm.WritingPath, "TB.loc"), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    tsSettings = (List<ToolStripSettings>)formatter.Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                return;
            }
            // A null or empty list also leaves the layout unchanged.
            if (tsSettings == null || tsSettings.Count == 0) return;
            // One bucket per panel, numbered the way Save numbers them: 0 top, 1 left, 2 right, 3
            // bottom. Entries with any other ParentName are dropped.
            List<ToolStripSettings>[] ts = new List<ToolStripSettings>[4];
            
            for (int index = 0; index < 4; index++)
            {
                ts[index] = new List<ToolStripSettings>();
            }

            for (int index = 0; index < tsSettings.Count; index++)
            {
                if (tsSettings[index].ParentName == 0)
                {
                    ts[0].Add(tsSettings[index]);
                }
                else
                {
                    if (tsSettings[index].ParentName == 1)
                    {
                        ts[1].Add(tsSettings[index]);
                    }
                    else
                    {
                        if (tsSettings[index].ParentName == 2)
                        {
                            ts[2].Add(tsSettings[index]);
                        }
                        else
                        {
                            if (tsSettings[index].ParentName == 3)
                            {
                                ts[3].Add(tsSettings[index]);
                            }
                        }
                    }
                }
            }            
            // Walks the top panel backwards because adding a strip to another panel's Controls
            // reparents it and removes it from this collection, which shifts the later indices.
            // Only strips currently in the top panel are moved, and those saved under 0 stay where
            // they are.
            for (int index = mToolbars.TopToolStripPanel.Controls.Count - 1; index >= 0; index--)
            {
                ToolStrip TS            = (ToolStrip)mToolbars.TopToolStripPanel.Controls[index];
                Boolean found           = false;
                // The found flag ends this loop and skips the two after it once the strip has been
                // moved.
                for (int secIndex = 0; secIndex < ts[1].Count && found == false; secIndex++)
                {
                    if (ts[1][secIndex].Name == TS.Name)
                    {
                        mToolbars.LeftToolStripPanel.Controls.Add(TS);
                        found = true;
                    }
                }
                for (int secIndex = 0; secIndex < ts[2].Count && found == false; secIndex++)
                {
                    if (ts[2][secIndex].Name == TS.Name)
                    {
                        mToolbars.RightToolStripPanel.Controls.Add(TS);
                        found = true;
                    }
                }
                for (int secIndex = 0; secIndex < ts[3].Count && found == false; secIndex++)
                {
                    if (ts[3][secIndex].Name == TS.Name)
                    {
                        mToolbars.BottomToolStripPanel.Controls.Add(TS);
                        found = true;
                    }
                }
            }

            // Second pass: rebuilds each panel's strips from its bucket.
            ToolStripPanel stripPanel   = null;
            List<ToolStripSettings> SetList        = null;
            for (int index = 0; index < 4; index++)
            {
                SetList = ts[index];
                if (index == 0)
                {
                    stripPanel = mToolbars.TopToolStripPanel;
                }
                else if (index == 1)
                {
                    stripPanel = mToolbars.LeftToolStripPanel;
                }
                else if (index == 2)
                {
                    stripPanel = mToolbars.RightToolStripPanel;
                }
                else if (index == 3)
                {
                    stripPanel = mToolbars.BottomToolStripPanel;
                }
                // A panel with no strips, or with no saved entries, is skipped. Otherwise the
                // last SetList item is read.
                if (stripPanel.Controls.Count != 0 && SetList.Count != 0)
                {
                    // The strip's Parent is the panel it sits in, so ParentPanel is this
                    // stripPanel. It is made visible in case it was hidden.
                    ToolStrip tSCtr             = (ToolStrip)stripPanel.Controls[0];
                    ToolStripPanel ParentPanel  = (ToolStripPanel)tSCtr.Parent;
                    ParentPanel.Visible         = true;
                    ToolStripSettings TSS       = SetList[SetList.Count - 1];
                    // The sort puts the entry with the largest Y last. Its Y plus the first
                    // strip's height gives the panel height; for example, Y 25 and height 25 give
                    // 50 pixels, room for two rows. AutoSize is switched off so this height holds
                    // while strips are re-added.
                    int newHeight               = TSS.Location.Y + tSCtr.Size.Height;
                    ParentPanel.AutoSize        = false;
                    ParentPanel.Size            = new System.Drawing.Size(ParentPanel.Size.Width, newHeight);
                    int Count                   = stripPanel.Controls.Count;
                    List<ToolStrip> lTool       = new List<ToolStrip>();

                    // The strips are copied into lTool before Clear, because Clear detaches them
                    // from the panel and they are re-added from this list.
                    for (int secIndex = Count - 1; secIndex >= 0; secIndex--)
                    {
                        lTool.Add((ToolStrip)stripPanel.Controls[secIndex]);
                    }

                    if (stripPanel.Controls.Count > 0)
                    {
                        stripPanel.Controls.Clear();
                    }

                    // Strips whose Name has an entry in SetList are added back in saved order. If
                    // several strips share a name, only the first match is placed this way.
                    for (int i2 = 0; i2 < SetList.Count; i2++)
                    {
                        for (int j2 = 0; j2 < lTool.Count; j2++)
                        {
                            ToolStrip TS = lTool[j2];
                            if (SetList[i2].Name == TS.Name)
                            {
                                // Visibility and location are set before adding, so the panel lays
                                // the strip out at its saved position.
                                TS.Visible          = SetList[i2].Visible;
                                TS.Location         = new Point(SetList[i2].Location.X, SetList[i2].Location.Y);
                                stripPanel.Controls.Add(TS);
                                break;
                            }
                        }
                    }

                    // Strips with no saved entry, such as one added after the file was written,
                    // are appended after the placed ones so none are lost from the panel.
                    for (int j2 = 0; j2 < lTool.Count; j2++)
                    {
                        if (!stripPanel.Controls.Contains(lTool[j2]))
                        {
                            stripPanel.Controls.Add(lTool[j2]);
                        }
                    }

                    lTool.Clear();
                    // AutoSize is turned back on so the panel sizes itself to its strips again.
                    // Update then repaints any invalidated areas.
                    ParentPanel.AutoSize                = true;
                    ParentPanel.Update();
                }
            }
        }

        /// <summary>
        /// Records each control of the four panels as a ToolStrip, numbering the panels 0 top, 1
        /// left, 2 right, 3 bottom, which is the numbering Load uses to bucket them.
        /// </summary>
        public static void Save(ToolStripContainer mToolbars)
        {
            List<ToolStripSettings> lToolSettings = new List<ToolStripSettings>();
            ToolStripPanel P = null;
            for (int index = 0; index < 4; index++)
            {
                if (index == 0)
                {
                    P = mToolbars.TopToolStripPanel;
                }
                else if (index == 1)
                {
                    P = mToolbars.LeftToolStripPanel;
                }
                else if (index == 2)
                {
                    P = mToolbars.RightToolStripPanel;
                }
                else if (index == 3)
                {
                    P = mToolbars.BottomToolStripPanel;
                }
                for (int i = 0; i < P.Controls.Count; i++)
                {
                    ToolStrip T = (ToolStrip)P.Controls[i];
                    ToolStripSettings TS = new ToolStripSettings();
                    TS.Visible = T.Visible;
                    TS.Location = T.Location;
                    TS.Name = T.Name;
                    TS.ParentName = index;
                    lToolSettings.Add(TS);
                }            
            }

            // Sorting by row then column makes each panel's bucket in Load come out row by row,
            // with the largest Y last, which Load's height calculation reads.
            lToolSettings.Sort(SortTBar);

            IFormatter formatter    = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            try
            {
                // FileMode.Create overwrites the previous layout. Unlike SaveSettings, a failure
                // here is shown to the user with the exception message.
                Stream stream       = new FileStream(Path.Combine(OpenGLForm.WritingPath, "TB.loc"), FileMode.Create, FileAccess.Write, FileShare.None);
                if (stream.CanWrite)
                {
                    // No binder is needed when writing. SettingsTypeBinder only takes part when
                    // Load reads the file back.
                    formatter.Serialize(stream, lToolSettings);
                }
                stream.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR SAVE: " + ex.Message);
            }
        }
    }
}
