/*
 * Logs a version banner to the Unity console, then shows the logo. The constructor builds an
 * ASCII-art title plus a revision line taken from the executing assembly's version, writes it in a
 * single Debug.Log call, and then calls LoadLogo.
 */
using UnityEngine;
using System;
using System.Text;
using System.Reflection;

namespace TF {
internal partial class Logo
{
    /// <summary>
    /// Building the object prints the banner once to the Unity console and shows the logo.
    /// </summary>
    internal Logo()
    {
        StringBuilder builder = new StringBuilder();
        builder.Length = 0;
        builder.AppendLine("----------------------------------------------");
        builder.AppendLine("  _______   _                   _______  _____");
        builder.AppendLine(" |__   __| | |                 |  ____| |  ___|");
        builder.AppendLine("    | |    | | __ _ ___  _____| |__    | |_   ___  _ __ __ ___  ___");
        builder.AppendLine("    | |    | |/ _` / __|/ _ \\  __|   |  _| / _ \\| '__/ __/ _ \\|");
        builder.AppendLine("    | |    | | (_| \\__ \\  __/ |____  | |  | (_) | | | (_|  __/");
        builder.AppendLine("    |_|    |_|\\__,_|___/\\___|______| |_|   \\___/|_|  \\___\\___|");
        builder.AppendLine("                 Faux Physics engine for the Unity3D game editor");
        builder.AppendLine("                                                Interactive TalvaRex");
        builder.AppendLine();
        string revisionKey = "Revision: ";
        // GetExecutingAssembly is the assembly holding this code, so the revision shown is the
        // library's own version, not the game's.
        Assembly assembly = Assembly.GetExecutingAssembly();
        builder.AppendLine(revisionKey + assembly.GetName().Version.ToString());
        builder.AppendLine("----------------------------------------------");
        // Joining all lines first makes the banner appear as one console entry.
        Debug.Log(builder.ToString());
        // Runs only after the banner has been logged.
        LoadLogo();
    }
}
}
