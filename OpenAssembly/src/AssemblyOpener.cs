/*
 * Reopens the displayed assembly's components in NX under a fixed set of load options, then puts
 * the session's own options back. Main saves the current load options to a temporary file, applies
 * the fixed ones through SetLoadOptions, partially opens the root component, and restores from the
 * file. GetUnloadOption tells NX to unload the library only when explicitly asked.
 */
using System;
using System.IO;
using System.Reflection;
using NXOpen;
using NXOpen.Assemblies;
using NXOpen.Utilities;

namespace OpenAssembly
{
    public class AssemblyOpener
    {
        private static void SetLoadOptions(NXOpen.Session nxs)
        {
            nxs.Parts.LoadOptions.LoadLatest = false;
            nxs.Parts.LoadOptions.ComponentLoadMethod = LoadOptions.LoadMethod.SearchDirectories;
            nxs.Parts.LoadOptions.ComponentsToLoad = LoadOptions.LoadComponents.All;
            nxs.Parts.LoadOptions.UseLightweightRepresentations = false;
            nxs.Parts.LoadOptions.UsePartialLoading = true;
            nxs.Parts.LoadOptions.SetInterpartData(false, NXOpen.LoadOptions.Parent.Partial);
            nxs.Parts.LoadOptions.AbortOnFailure = false;
            nxs.Parts.LoadOptions.AllowSubstitution = false;
            nxs.Parts.LoadOptions.GenerateMissingPartFamilyMembers = true;
            nxs.Parts.LoadOptions.ReferenceSetOverride = false;
            // One search directory, two levels above this assembly's file, with subdirectories
            // searched; for example .../Tool/bin/OpenAssembly.dll gives .../Tool.
            nxs.Parts.LoadOptions.SetSearchDirectories(new[] { Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)) }, new[] { true });
        }
        public static void Main(string[] args)
        {
            NXOpen.Session nxs = NXOpen.Session.GetSession();
            NXOpen.Part workPart = nxs.Parts.Work;
            NXOpen.Part displayPart = nxs.Parts.Display;
            nxs.SetUndoMark(NXOpen.Session.MarkVisibility.Invisible, "Open Assembly");
            var fileName = Path.GetTempFileName();
            // Saved before SetLoadOptions changes anything, so the restore brings back the
            // session's prior settings.
            nxs.Parts.LoadOptions.Save(fileName);
            SetLoadOptions(nxs);
            var components = new[] { displayPart.ComponentAssembly.RootComponent };
            var partialLoading = nxs.Parts.LoadOptions.UsePartialLoading;
            PartLoadStatus partLoadStatus;
            ComponentAssembly.OpenComponentStatus[] openComponentStatus;
            partLoadStatus = displayPart.ComponentAssembly.OpenComponents(NXOpen.Assemblies.ComponentAssembly.OpenOption.Partial, components, out openComponentStatus);
            partLoadStatus.Dispose();
            try
            {
                // Any restore error is swallowed, leaving the changed options in effect.
                nxs.Parts.LoadOptions.Restore(fileName);
            }
            catch (Exception)
            {
            }
        }
        public static int GetUnloadOption(string arg)
        {
           // The argument is ignored.
           return System.Convert.ToInt32(Session.LibraryUnloadOption.Explicitly);
        }
    }
}
