using System;
using TorbeRo.Client.Options;
using TorbeRo.S3Client;

namespace TorbeRo.Client
{
    public static class StoreFactory
    {
        /// <summary>
        /// The client of an account by the kind of its settings.
        /// </summary>
        public static StorageClient CreateStore(Settings settings)
        {
            if (settings is S3SettingsBase)
                return new S3StorageClient((S3SettingsBase)settings);
            if (settings is PhysicalFileSettings)
                return new SettingsStorageClient(settings);
            throw new NotSupportedException("No storage client for " + settings.GetType().Name);
        }
    }
}
