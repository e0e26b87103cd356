/*
 * Holds one account's settings, its bucket name and a StatusChanged flag that starts true. Clone
 * returns a copy whose Settings comes from Settings.Clone, with BucketName and StatusChanged
 * copied as they are.
 */
using System;
using TorbeRo.Client.Options;

namespace TorbeRo.Box.Engine
{
    [System.Reflection.Obfuscation]
    public class SolleToAccountSettings :  ICloneable
    {
        public SolleToAccountSettings()
        {
        }

        public Settings Settings { get; set; }

        public string BucketName { get; set; }

        public bool StatusChanged = true;
        // create copy of current class
        public object Clone()
        {
            SolleToAccountSettings clonedObj = new SolleToAccountSettings();
            clonedObj.Settings = (Settings) Settings.Clone();
            clonedObj.BucketName = BucketName;

            clonedObj.StatusChanged = StatusChanged;
         
            return clonedObj;
        }
    }
}
