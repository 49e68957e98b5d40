/*
 * A snapshot of a license, copied field by field from an ILicenseInfo when the object is
 * constructed. Later changes to the source are not reflected, and each property simply returns its
 * stored value.
 */
using System;
using Syromex.AppFramework.Services;

namespace Syromex.AppFramework.Foundation {
    public class WAFLicenseInfo {
        private string id;
        private string name;
        private string description;
        private string imageUrl;
        private LicenseType licenseType;
        private DateTime expireDate;
        private int remainingDays;
        private int usableNumber;
        private int useNumber;
        private int remainingNumber;

        internal WAFLicenseInfo(ILicenseInfo licenseInfo) {
            id = licenseInfo.Holder().Id;
            this.name = licenseInfo.Holder().Name;
            this.description = licenseInfo.Holder().Description;
            this.imageUrl = licenseInfo.Holder().PictureUrl;
            this.licenseType = licenseInfo.Kind();
            this.expireDate = licenseInfo.Expiry();
            // Each property returns the value of the source method read here, whatever the
            // property's name suggests: RemainingDays comes from SeatCount(), UsableNumber from
            // UsedSeats(), UsedNumber from MaxSeats(), and RemainingNumber from GracePeriodDays().
            this.remainingDays = licenseInfo.SeatCount();
            this.usableNumber = licenseInfo.UsedSeats();
            this.useNumber = licenseInfo.MaxSeats();
            this.remainingNumber = licenseInfo.GracePeriodDays();
        }

        public string Name {
            get { return this.name; }
        }

        /// <summary>
        /// This property is private, so the description is stored but not exposed outside this
        /// class.
        /// </summary>
        private string Description {
            get { return this.description; }
        }

        public string PictureUrl {
            get { return this.imageUrl; }
        }

        public LicenseType LicenseType {
            get { return this.licenseType; }
        }

        public DateTime ExpireDate {
            get { return this.expireDate; }
        }

        public int RemainingDays { 
            get { return this.remainingDays; }
        }

        public int UsableNumber {
            get{ return this.usableNumber; }
        }

        public int UsedNumber {
            get { return this.useNumber; }
        }

        public int RemainingNumber {
            get { return this.remainingNumber; }
        }
    }
}
