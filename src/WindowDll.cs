using System;
using System.Runtime.InteropServices;

/// <summary>
/// The Windows shell calls of the folder dialog: SHBrowseForFolder shows it and gives the chosen
/// folder's item list (IntPtr.Zero when cancelled); SHGetPathFromIDList writes that folder's path.
/// </summary>
public class WindowDll
{
    [DllImport("shell32", CharSet = CharSet.Auto)]
    public static extern IntPtr SHBrowseForFolder([In, Out] OpenDialogDir ofn);

    [DllImport("shell32", CharSet = CharSet.Auto)]
    public static extern bool SHGetPathFromIDList([In] IntPtr pidl, [In, Out] char[] fileName);
}
