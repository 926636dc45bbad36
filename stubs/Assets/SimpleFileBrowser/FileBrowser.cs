// Stand-in for the SimpleFileBrowser asset (the project's customised copy), not available here.
// ShowLoadDialog and ShowSaveDialog keep the open dialog in FileBrowser.current; the host chooses a file (Choose).
using System;
using System.Collections.Generic;

namespace SimpleFileBrowser
{
    // The callers assign Mode an int (1), FileBrowser.PickMode.Files, and casts to FileBrowser.FileBrowserMode and to
    // FileBrowserHelpers.FileBrowserMode: this value converts from each of them. 0 = files on disk, 1 = the cloud list
    // (FileBrowserHelpers.cloudfiles).
    public struct BrowserMode
    {
        public readonly int value;
        public BrowserMode(int value) { this.value = value; }
        public static implicit operator BrowserMode(int value) { return new BrowserMode(value); }
        public static implicit operator BrowserMode(FileBrowser.PickMode mode) { return new BrowserMode((int)mode); }
        public static implicit operator BrowserMode(FileBrowser.FileBrowserMode mode) { return new BrowserMode((int)mode); }
        public static implicit operator BrowserMode(FileBrowserHelpers.FileBrowserMode mode) { return new BrowserMode((int)mode); }
        public static implicit operator int(BrowserMode mode) { return mode.value; }
        public override string ToString() { return value.ToString(); }
    }

    public class FileBrowser
    {
        public enum PickMode { Files = 0 }
        public enum FileBrowserMode { Local = 0, Cloud = 1 }
        public delegate void OnSuccess(string path);
        public delegate void OnCancel();

        public static BrowserMode Mode;
        static bool showallfiles = true;
        static string[] filters = new string[0];

        // the open dialog, null when none is shown
        public static FileBrowser current;

        public bool save, folderMode;
        public BrowserMode mode;
        public string initialPath, title, buttonText;
        public string[] extensions;
        public bool allfiles;
        public OnSuccess onSuccess;

        public static void reset()
        {
            current = null;
            Mode = 0;
            FileBrowserHelpers.Mode = 0;
            showallfiles = true;
            filters = new string[0];
        }

        public static void SetFilters(bool showAllFilesFilter, params string[] filters)
        {
            showallfiles = showAllFilesFilter;
            FileBrowser.filters = filters ?? new string[0];
        }

        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode = false, string initialPath = null,
            string title = "Load", string loadButtonText = "Select")
        {
            return show(false, onSuccess, folderMode, initialPath, title, loadButtonText);
        }

        public static bool ShowSaveDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode = false, string initialPath = null,
            string title = "Save", string saveButtonText = "Save")
        {
            return show(true, onSuccess, folderMode, initialPath, title, saveButtonText);
        }

        static bool show(bool save, OnSuccess onSuccess, bool folderMode, string initialPath, string title, string button)
        {
            if (current != null) return false;
            current = new FileBrowser
            {
                save = save, folderMode = folderMode, mode = Mode, initialPath = initialPath, title = title, buttonText = button,
                extensions = filters, allfiles = showallfiles, onSuccess = onSuccess
            };
            return true;
        }

        // the user chooses this path (a file on disk, or a name from the cloud list) and presses the button
        public static bool Choose(string path)
        {
            FileBrowser d = current;
            if (d == null) return false;
            current = null;
            d.onSuccess?.Invoke(path);
            return true;
        }
    }

    public static class FileBrowserHelpers
    {
        public enum FileBrowserMode { Local = 0, Cloud = 1 }
        public static BrowserMode Mode;
        // the names the cloud mode lists, filled by the caller
        public static List<string> cloudfiles = new List<string>();
    }
}

namespace SimpleFileBrowser.Utilities
{
    internal class Marker { }
}
