/*
 * Keeps a linear undo/redo history of serialized assembly snapshots in memory. SalvaConfigurazione
 * writes the current state into a new MemoryStream, drops any redo entries past the current index
 * and appends it; Undo and Redo reload a neighbouring snapshot through CaricaConfigurazione and
 * move the index. The attached undo/redo controls are refreshed after each change.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;

namespace MileLin
{
    public class UndoManager
    {
        /// <summary>
        /// When true, no snapshots are stored and both undo and redo report as impossible.
        /// </summary>
        public bool disabled = false;

        List<MemoryStream> ListaSalvataggi;
        /// <summary>
        /// Position of the snapshot matching the current state; -1 while the history is empty.
        /// </summary>
        int index = -1;
        /// <summary>
        /// Static, so every instance updates the same pair of controls.
        /// </summary>
        public static Control undoB;
        public static Control redoB;

        /// <summary>
        /// Set while a snapshot is being loaded, so any SalvaConfigurazione call made meanwhile
        /// returns null instead of storing.
        /// </summary>
        bool donotstore = false;

        public UndoManager()
        {
            ListaSalvataggi = new List<MemoryStream>();
            index = -1;
        }

        public void UpdateControls()
        {
            if (undoB != null) undoB.Enabled = UndoPossible;
            if (redoB != null) redoB.Enabled = RedoPossibile;
        }

        public bool RedoPossibile
        {
            get
            {
                if (disabled) return false;

                return (index >= 0) && (index < (ListaSalvataggi.Count - 1));
            }
        }

        public bool UndoPossible
        {
            get
            {
                if (disabled) return false;

                // Index 0 holds the earliest state and has nothing before it, so undo needs index
                // at least 1.
                return (index > 0) && (ListaSalvataggi.Count > index);
            }
        }

        public void Reset()
        {
            ListaSalvataggi.Clear();
            index = -1;
            UpdateControls();
        }

        public bool Undo(AssemblyBly Assy)
        {
            if (!UndoPossible) return false;

            // Loads the earlier snapshot before moving the index; CaricaConfigurazione skips
            // indexes beyond the list.
            CaricaConfigurazione(index - 1, Assy);
            index--;
            UpdateControls();
            return true;
        }

        public bool Redo(AssemblyBly Assy)
        {
            if (!RedoPossibile) return false;
            CaricaConfigurazione(index + 1, Assy);
            index++;
            UpdateControls();
            return true;
        }

        public void CaricaConfigurazione(MemoryStream M, AssemblyBly Assy)
        {
            int offset = 0;

            donotstore = true;

            Assy.PLL[0][0].RootCompo = null;

            // ToArray still works after SalvaConfigurazione has closed the stream.
            Assy.LeggiPezzoAssieme(null, M.ToArray(), ref offset);

            donotstore = false;
        }

        public void CaricaConfigurazione(int index, AssemblyBly Assy)
        {
            if (ListaSalvataggi.Count > index)
            {
                CaricaConfigurazione(ListaSalvataggi[index], Assy);
            }
        }

        public Stream SalvaConfigurazione(AssemblyBly Assy)
        {
            if (disabled) return null;
            if (donotstore) return null; 
          
            MemoryStream SS = new MemoryStream();
            BinaryWriter BW = new BinaryWriter(SS);

            Assy.ScriviConfigurazioneBly(Assy.PLL[0], null, BW, -1, true, Path.GetTempPath());
            Assy.ScriviCRSettings(BW);
            // A zero UInt16 is written after the configuration and settings data, ending every
            // snapshot.
            BW.Write((UInt16)0);

            BW.Close();
            SS.Close();

            // Saving after an undo discards the redo branch: with snapshots 0-2 and index 1, entry
            // 2 is removed and the new state becomes entry 2.
            if (ListaSalvataggi.Count > (index + 1))
            {
                ListaSalvataggi.RemoveRange(index + 1, ListaSalvataggi.Count - index - 1);
            }

            ListaSalvataggi.Add(SS);
            index = ListaSalvataggi.Count - 1;
            UpdateControls();

            return SS;
        }
    }
}
