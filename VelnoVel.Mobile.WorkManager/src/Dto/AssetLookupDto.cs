/*
 * Holds one asset lookup row and converts it into an Asset model, mapping the asset-prefixed
 * fields onto the model's shorter names.
 */
using System;
using System.Dynamic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class AssetLookupDto
    {
        public string AssetBarCode { get; set; }

        public string AssetCode { get; set; }

        public string AssetSerialNumber { get; set; }

        public string Description { get; set; }

        public long? Id { get; set; }

        /// <summary>
        /// Passes Id straight through without .Value, so a row with no id still converts and does
        /// not throw.
        /// </summary>
        public Asset AsAsset()
        {
            return new Asset
            {
                ServerId = Id,
                Code = AssetCode,
                SerialNumber = AssetSerialNumber,
                Description = Description,
                Barcode = AssetBarCode
            };
        }

        public int Version { get; set; }
    }
}
