// PLACEHOLDER: replaced by the Options work. ImageHelpers (OpenPathAsync for the licence and About links) needs
// CloudStorageHelper, which joins the build with S3Options; the lead deletes this file when CloudStorageHelper.cs joins.
using System.Collections.Generic;
using TorbeRo.Base;

namespace TorbeRo.Box.TrayApp.Utils
{
    public class CloudStorageHelper
    {
        public static Dictionary<CloudType, StorageResources> StoragesResources
        {
            get { return new Dictionary<CloudType, StorageResources>(); }
        }
    }
}
