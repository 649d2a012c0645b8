using System.IO;

namespace EvvaTix.Erp.Jalraria.Desktop.Security;

/// <summary>
/// Reads and writes <see cref="ApplicationSettings"/> in the encrypted settings file
/// (<see cref="AppPaths.SettingsFile"/> unless another path is given). Each call goes to the file,
/// so a change written by one part of the program is seen by the next read everywhere.
/// </summary>
public sealed class ApplicationSettingsStore
{
    private readonly string _path;

    public ApplicationSettingsStore(string? path = null)
    {
        _path = path ?? AppPaths.SettingsFile;
    }

    /// <summary>A missing file reads as new, unconfigured settings.</summary>
    public ApplicationSettings Read()
        => File.Exists(_path) ? EncryptedSettingsFile.Read<ApplicationSettings>(_path) : new ApplicationSettings();

    public void Write(ApplicationSettings settings) => EncryptedSettingsFile.Write(_path, settings);
}
