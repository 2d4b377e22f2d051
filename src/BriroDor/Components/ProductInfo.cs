/*
 * Holds one product's details as nine string fields, flags and times included, which a constructor
 * can set to one shared default.
 */
using System;

namespace BriroDor.Components
{
    public struct ProductInfo
    {
        public string Name;
        public string Vendor;
        public string Version;
        public string DefVer;
        public string DefTime;
        public string LastScanTime;
        public string Running;
        public string Authentic;
        public string RtpEnabled;

        /// <summary>
        /// Without this constructor, default or new ProductInfo() leaves every field null.
        /// </summary>
        public ProductInfo(string sDefault)
        {
            this.Name = this.Version = this.Vendor = this.DefVer = this.DefTime =
                this.LastScanTime = this.Running = this.Authentic =
                this.RtpEnabled = sDefault;
        }
    }
}
