using System;
using System.IO;
using Xunit;

// the engine and the game keep static singletons: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts with its own empty persistent data folder.</summary>
public abstract class TestEnv : IDisposable
{
    protected readonly string data_path_;

    protected TestEnv()
    {
        data_path_ = Path.Combine(Path.GetTempPath(), "pha-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data_path_);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data_path_);
        JsonTableMgr.release_instance();
    }

    public virtual void Dispose()
    {
        JsonTableMgr.release_instance();
        try { Directory.Delete(data_path_, true); } catch (IOException) { }
    }
}
