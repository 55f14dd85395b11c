/*
 * Turns the browser selection into an array of existing file paths, passing each level of items
 * through browser.FilterItems. A selected folder always contributes its direct contents, and
 * deeper folders are expanded only when ProcessSubfolders is on; that setting is read once per
 * call. Example: selecting folder A, which holds a.jpg and subfolder B with b.jpg, yields a.jpg,
 * plus b.jpg when ProcessSubfolders is true.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GongSolutions.Shell;
using Mars.quariVia.PhotoProcessor.Gui.Browser;
using Mars.quariVia.PhotoProcessor.Gui.Properties;

namespace Mars.quariVia.PhotoProcessor.Gui.Parameters
{
    class SelectedFiles
    {
        public static string[] Collect(ImageBrowser browser)
        {
            return CollectSourceFiles(browser, browser.SelectedItems).Select(e => e.FileSystemPath).Where(File.Exists).ToArray();
        }

        private static IEnumerable<ShellItem> CollectSourceFiles(ImageBrowser browser, IEnumerable<ShellItem> items)
        {
            var processSubfolders = Settings.Default.ProcessSubfolders;
            return browser.FilterItems(items).SelectMany(item => item.IsFolder ? CollectSourceFiles(browser, item, processSubfolders) : Enumerable.Repeat(item, 1));
        }

        private static IEnumerable<ShellItem> CollectSourceFiles(ImageBrowser browser, IEnumerable<ShellItem> items, bool processSubfolders)
        {
            return browser.FilterItems(items).SelectMany(item => item.IsFolder ? (processSubfolders ? CollectSourceFiles(browser, item, true) : Enumerable.Empty<ShellItem>()) : Enumerable.Repeat(item, 1));
        }
    }
}
