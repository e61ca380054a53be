/*
 * Declares the Windows common dialog calls for open and save file boxes, with thin wrappers, plus
 * a sequential-layout class whose fields follow the Win32 BROWSEINFO structure.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class LocalDialog
{
    /// <summary>
    /// OpenFileName is passed in and out, so the dialog writes the chosen path back into it. The
    /// call returns false when the user cancels or it fails.
    /// </summary>
    [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
    public static extern bool GetOpenFileName([In, Out] OpenFileName ofn);

    [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
    public static extern bool GetSaveFileName([In, Out] OpenFileName ofn);

    public static bool GetOFN([In, Out] OpenFileName ofn)
    {
        return GetOpenFileName(ofn);
    }

    public static bool GetSFN([In, Out] OpenFileName ofn)
    {
        return GetSaveFileName(ofn);
    }
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public class OpenDialogDir
{
    public System.IntPtr hwndOwner = System.IntPtr.Zero;
    public System.IntPtr pidlRoot = System.IntPtr.Zero;
    public string pszDisplayName;
    public string lpszTitle;
    public uint ulFlags;
    public System.IntPtr lpfn = System.IntPtr.Zero;
    public System.IntPtr lParam = System.IntPtr.Zero;
    public int iImage;
}
