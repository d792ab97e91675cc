// Stands in for the NativeShare plugin: records what is handed to the system's share sheet.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    private readonly List<string> _files = new List<string>();

    /// <summary>The share last handed to the system (a record for tests).</summary>
    public static NativeShare LastShared { get; private set; }

    static NativeShare()
    {
        FrameRunner.ResetHooks += () => LastShared = null;
    }

    public IReadOnlyList<string> Files => _files;

    public NativeShare AddFile(string filePath, string mime = null)
    {
        _files.Add(filePath);
        return this;
    }

    public void Share()
    {
        LastShared = this;
    }
}
