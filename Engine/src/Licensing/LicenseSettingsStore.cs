/*
 * Reads and writes the licence data as XML. Load returns a fresh default object when the file is
 * missing or unreadable, and sets FileName in every case. Save rewrites the whole file under
 * FileLock. Neither method throws on failure; problems are only logged.
 */
using System;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Licence data (user, keys, trial and licence dates) kept in an XML file.
/// </summary>
public class LicenseSettingsStore
{
    public string UserName { get; set; }
    public string UserEmail { get; set; }
    // The key the user bought.
    public string ActivateKey { get; set; }
    // The vendor's signed answer to the activation.
    public string LicenseKey { get; set; }
    public DateTime? LicenseExpireDate { get; set; }
    public DateTime? LicenseCreateDate { get; set; }
    public string TrialKey { get; set; }
    /// <summary>
    /// Not nullable, so a file without this element yields DateTime.MinValue.
    /// </summary>
    public DateTime TrialStartDate { get; set; }

    /// <summary>
    /// Not serialized; it is set by Load and is needed by Save.
    /// </summary>
    [XmlIgnore]
    public string FileName { get; set; }

    public static T Load<T>(string fileName) where T : LicenseSettingsStore, new()
    {
        T result = new T();
        try
        {
            if (File.Exists(fileName))
            {
                using (FileStream fs = File.OpenRead(fileName))
                {
                    result = (T)new XmlSerializer(typeof(T)).Deserialize(fs);
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn("Failed to read license settings: " + fileName, e);
        }
        result.FileName = fileName;
        return result;
    }

    public void Save()
    {
        try
        {
            FileLock.Lock(FileName);
            using (FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                // GetType lets a subclass such as LicenseSettings write its own element type,
                // matching what Load<T> reads back.
                new XmlSerializer(GetType()).Serialize(fs, this);
            }
        }
        catch (Exception e)
        {
            Log.Error("Failed to save license settings", e);
        }
        finally
        {
            // Runs even after Lock timed out; in that case nothing is held and Unlock does
            // nothing.
            FileLock.Unlock(FileName);
        }
    }
}
