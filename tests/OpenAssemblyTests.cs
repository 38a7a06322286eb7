// Tests of the OpenAssembly journal, run on the NX stand-in (stubs/NXOpen) the way NX runs it.
using System;
using System.IO;
using NXOpen;
using NXOpen.Assemblies;
using Xunit;

public class OpenAssemblyTests
{
    [Fact]
    public void MainOpensComponentsFromTheAddInFolderAndRestoresTheLoadOptions()
    {
        // The journal searches the parent of its own folder and below, so the parts go in a folder there.
        string root = Path.GetDirectoryName(Path.GetDirectoryName(typeof(OpenAssembly.AssemblyOpener).Assembly.Location));
        string dir = Path.Combine(root, "OpenAssemblyTests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "deeper"));
        Session nxs = Session.GetSession();
        try
        {
            // The first component's part is nowhere; the paths saved in the assembly do not exist.
            File.WriteAllText(Path.Combine(dir, "oa_top.prt"),
                "component MISSING_1 MODEL 1 0 0 0 1 0 0 0 1 0 C:\\saved\\oa_missing.prt\n" +
                "component SUB_1 MODEL 1 5 0 0 1 0 0 0 1 0 C:\\saved\\oa_sub.prt\n");
            File.WriteAllText(Path.Combine(dir, "oa_sub.prt"), "component LEAF_1 MODEL 1 0 0 0 1 0 0 0 1 0 C:\\saved\\oa_leaf.prt\n");
            File.WriteAllText(Path.Combine(dir, "deeper", "oa_leaf.prt"), "body LEAF solid 1 1\n");
            nxs.Parts.CloseAll(BasePart.CloseModified.UseResponses, null);
            LoadOptions options = nxs.Parts.LoadOptions;
            options.ComponentLoadMethod = LoadOptions.LoadMethod.AsSaved;
            options.ComponentsToLoad = LoadOptions.LoadComponents.None;
            options.UsePartialLoading = false;
            options.AbortOnFailure = true;
            options.SetSearchDirectories(new[] { "/nowhere" }, new[] { false });
            nxs.Parts.OpenDisplay(Path.Combine(dir, "oa_top.prt"), out PartLoadStatus status);

            OpenAssembly.AssemblyOpener.Main(new string[0]);

            // With the journal's options one missing part does not stop the rest, and subfolders are searched.
            Component[] top = nxs.Parts.Display.ComponentAssembly.RootComponent.GetChildren();
            Assert.Null(top[0].Prototype);
            Assert.Equal(Path.Combine(dir, "oa_sub.prt"), ((BasePart)top[1].Prototype).FullPath);
            Assert.Equal(Path.Combine(dir, "deeper", "oa_leaf.prt"), ((BasePart)top[1].GetChildren()[0].Prototype).FullPath);
            // The user's options are back.
            options.GetSearchDirectories(out string[] dirs, out bool[] subDirs);
            Assert.Equal(new[] { "/nowhere" }, dirs);
            Assert.Equal(new[] { false }, subDirs);
            Assert.Equal(LoadOptions.LoadMethod.AsSaved, options.ComponentLoadMethod);
            Assert.Equal(LoadOptions.LoadComponents.None, options.ComponentsToLoad);
            Assert.False(options.UsePartialLoading);
            Assert.True(options.AbortOnFailure);
            Assert.Equal((int)Session.LibraryUnloadOption.Explicitly, OpenAssembly.AssemblyOpener.GetUnloadOption(""));
        }
        finally
        {
            nxs.Parts.CloseAll(BasePart.CloseModified.UseResponses, null);
            Directory.Delete(dir, true);
        }
    }
}
