/*
 * Checks how PageDataManager reads content files, from a bundled sample and from small files
 * written by the helper methods. Load writes the file, builds the manager and deletes the file
 * before returning it, so every assertion works on what the constructor already read. The module
 * initializer runs before any test and creates the temporary folder that Load writes into. The
 * culture test changes the thread's CurrentCulture and restores it before finishing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using TriggerActionsViewer.Data;
using Xunit;

namespace TriggerActionsViewer.Tests
{
    /// <summary>
    /// Loads content files through PageDataManager, as DrawingManager.DrawFromFile does.
    /// </summary>
    public class PageDataManagerTests
    {
        /// <summary>
        /// UserLog writes a folder named "&lt;cwd&gt;\Log" beside the working directory on Linux; the
        /// tests work in a temporary folder so that name never lands in the source tree.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTemporaryWorkingDirectory()
        {
            // Load later writes into the parent of this folder, and CreateDirectory creates that
            // parent as well, so Load depends on this initializer having run first.
            string dir = Path.Combine(Path.GetTempPath(), "TriggerActionsViewer.Tests", "work");
            Directory.CreateDirectory(dir);
            // The working directory belongs to the whole process, so it holds for every test in
            // the assembly.
            Environment.CurrentDirectory = dir;
        }

        static PageDataManager Load(string pages, string extension = ".LFD", string root = "Content")
        {
            // A new Guid per call keeps tests that run in parallel from writing to the same file;
            // the extension decides whether the file is read at all, as the .xml case further down
            // shows.
            string path = Path.Combine(Path.GetTempPath(), "TriggerActionsViewer.Tests", Guid.NewGuid() + extension);
            // With no pages the result is the root element holding only the PlayerType and
            // PlayerTypeVersion entries, which GetPlayerType and GetPlayerVersion read back as
            // "iPLAYER" and "1.0".
            File.WriteAllText(path, "<" + root + "><PlayerType>iPLAYER</PlayerType><PlayerTypeVersion>1.0</PlayerTypeVersion>" + pages + "</" + root + ">");
            PageDataManager mgr = new PageDataManager(path);
            // The file is gone before any getter is called, so a getter that went back to the file
            // would fail here.
            File.Delete(path);
            return mgr;
        }

        static string Item(string name, string evt, string targetPage, string action, string param = null)
        {
            // Each item gets its own InternalEvent wrapper; an empty string leaves an empty
            // element, and a null param concatenates as nothing, so Params is then empty.
            return "<InternalEvent type=\"INT_EVENT\"><InternalEventItem Name=\"" + name + "\"><Event>" + evt + "</Event><Target><TargetPage>"
                + targetPage + "</TargetPage></Target><Action>" + action + "</Action><Params>" + param + "</Params></InternalEventItem></InternalEvent>";
        }

        static string Page(string name, string type, int index, string content)
        {
            // The page name sits in Name/KeyFrame, which is the key that pages are merged on.
            return "<Page type=\"" + type + "\" index=\"" + index + "\"><Name><KeyFrame>" + name + "</KeyFrame></Name>" + content + "</Page>";
        }

        [Fact]
        public void Sample_LoadsPagesElementsAndTriggers()
        {
            // Sample.LFD is read from the folder the test assembly runs from.
            PageDataManager mgr = new PageDataManager(Path.Combine(AppContext.BaseDirectory, "Sample.LFD"));

            Assert.Equal("iPLAYER", mgr.GetPlayerType());
            Assert.Equal("1.0", mgr.GetPlayerVersion());
            List<PageData> pages = mgr.GetPageDataList();
            Assert.Equal(new[] { "Main", "Menu", "Gallery" }, pages.Select(p => p.GetPageName()));

            List<TriggerActionData> mainTriggers = pages[0].GetTriggerActionDataList();
            Assert.Equal(new[] { "INT_EVENT", "EXT_EVT_SERIAL" }, mainTriggers.Select(t => t.GetTriggerActionType()));
            TriggerActionData movePage = mainTriggers[0];
            Assert.Equal("Menu", movePage.GetTargetPageName());
            // A trigger that belongs to the page has no source element, so its name is null.
            Assert.Null(movePage.GetSourceElementName());
            Assert.Equal("Title", mainTriggers[1].GetTargetElementName());

            List<ElementData> menuElements = pages[1].GetElementDataList();
            Assert.Equal(new[] { "Group", "Image", "Web" }, menuElements.Select(e => e.GetElementType()));
            TriggerActionData logo = menuElements[1].GetTriggerActionDataList().Single();
            Assert.Equal("Logo", logo.GetSourceElementName());
            Assert.Equal("Image", logo.GetSourceElementType());
            Assert.Equal("Gallery", logo.GetTargetPageName());
            Assert.Equal("Movie", logo.GetTargetElementName());
            Assert.Equal("Opacity", logo.GetActionName());
            Assert.True(logo.GetbAnimation());
            Assert.Equal(1.5, logo.GetAnimationDuration());
            Assert.Equal("EaseInOut", logo.GetAnimationEasing());
            // Each Param entry becomes one string, kept without being converted to a number.
            Assert.Equal(new[] { "50" }, logo.GetActionParams());
            TriggerActionData board = menuElements[2].GetTriggerActionDataList().Single();
            Assert.Equal("EXT_EVT_NETWORK", board.GetTriggerActionType());
            Assert.True(board.GetbDataReceived());

            Assert.Equal(2, pages[2].GetTriggerActionDataList().Count);
            Assert.Equal("PlayVideo", pages[2].GetElementDataList().Single().GetTriggerActionDataList().Single().GetActionName());
        }

        [Fact]
        public void AnimationDuration_IsReadWithADecimalPointUnderACommaCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The de-DE culture uses a comma as its decimal separator, so getting 1.5 back shows
            // the duration is not parsed with the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                PageDataManager mgr = new PageDataManager(Path.Combine(AppContext.BaseDirectory, "Sample.LFD"));
                Assert.Equal(1.5, mgr.GetPageDataList()[1].GetElementDataList()[1].GetTriggerActionDataList().Single().GetAnimationDuration());
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave de-DE set for
                // later tests on the same thread.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PagesWithTheSameKeyFrame_MergeKeepingTheFirstTypeAndIndex()
        {
            // The third page repeats P1 with a different type and index, and these must not
            // replace the first ones.
            PageDataManager mgr = Load(
                Page("P1", "Normal", 3, Item("a", "Click", "P2", "Show")) +
                Page("P2", "Normal", 4, "") +
                Page("P1", "Other", 7, Item("b", "Click", "P2", "Show")));

            List<PageData> pages = mgr.GetPageDataList();
            Assert.Equal(new[] { "P1", "P2" }, pages.Select(p => p.GetPageName()));
            Assert.Equal("Normal", pages[0].GetPageType());
            Assert.Equal(3, pages[0].GetPageIndex());
            Assert.Equal(new[] { "a", "b" }, pages[0].GetTriggerActionDataList().Select(t => t.GetTriggerActionName()));
        }

        [Fact]
        public void MovePage_TakesItsTargetFromTheFirstParamWithoutHashes()
        {
            // The first param "#Gal#lery#" loses every '#' and becomes "Gallery", and the second
            // param is ignored; the second item has no params, so its TargetPage "P2" stays.
            PageDataManager mgr = Load(Page("P1", "Normal", 0,
                Item("hashes", "Click", "P1", "MovePage", "<Param>#Gal#lery#</Param><Param>#Other</Param>") +
                Item("noParam", "Click", "P2", "movepage")));

            List<TriggerActionData> triggers = mgr.GetPageDataList()[0].GetTriggerActionDataList();
            Assert.Equal("Gallery", triggers[0].GetTargetPageName());
            Assert.Equal("P2", triggers[1].GetTargetPageName());
        }

        [Fact]
        public void ItemsWithoutEventTargetPageOrAction_AreDropped()
        {
            // Only the item with an event, a target page and an action all filled in survives.
            PageDataManager mgr = Load(Page("P1", "Normal", 0,
                Item("noEvent", "", "P1", "Show") +
                Item("noTarget", "Click", "", "Show") +
                Item("noAction", "Click", "P1", "") +
                Item("kept", "Click", "P1", "Show")));

            Assert.Equal("kept", mgr.GetPageDataList()[0].GetTriggerActionDataList().Single().GetTriggerActionName());
        }

        [Fact]
        public void NestedGroups_FlattenGroupsFirstThenElements()
        {
            string nested = "<Group><Name><KeyFrame>A</KeyFrame></Name>"
                + "<Element type=\"Text\" typeid=\"1\"><Name><KeyFrame>Y</KeyFrame></Name></Element>"
                + "<Group><Name><KeyFrame>B</KeyFrame></Name><Element type=\"Image\" typeid=\"2\"><Name><KeyFrame>X</KeyFrame></Name></Element></Group>"
                + "</Group>";
            PageDataManager mgr = Load(Page("P1", "Normal", 0,
                "<Element type=\"Video\" typeid=\"3\"><Name><KeyFrame>Z</KeyFrame></Name></Element>" + nested));

            List<ElementData> elements = mgr.GetPageDataList()[0].GetElementDataList();
            // At each level groups are read before elements: group A, then A's group B with its
            // element X, then A's element Y, and last the page's own element Z.
            Assert.Equal(new[] { "A", "B", "X", "Y", "Z" }, elements.Select(e => e.GetElementName()));
            Assert.Equal(new[] { "Group", "Group", "Image", "Text", "Video" }, elements.Select(e => e.GetElementType()));
            // A group has no typeid attribute, so its type ID is null.
            Assert.Null(elements[0].GetElementTypeID());
        }

        [Fact]
        public void XmlExtensionMissingFileAndOtherRoot_GiveAnEmptyList()
        {
            string page = Page("P1", "Normal", 0, Item("a", "Click", "P1", "Show"));

            // A .xml file is not read at all, even when its content is the same.
            Assert.Empty(Load(page, ".xml").GetPageDataList());
            Assert.Empty(new PageDataManager(Path.Combine(Path.GetTempPath(), "TriggerActionsViewer.Tests", "missing.LFD")).GetPageDataList());
            PageDataManager otherRoot = Load(page, ".LFD", "Package");
            Assert.Empty(otherRoot.GetPageDataList());
            // With a root other than Content, even the header entries are not read.
            Assert.Null(otherRoot.GetPlayerType());
        }
    }
}
