using System.Security.Cryptography;
using QUAVIRA.Util;

namespace QUAVIRA.Pdf.Security
{
    class PdfSecuritySettings
    {
        #region Properties

        /// <summary>
        /// The owner password.
        /// </summary>
        public string OwnerPassword
        {
            get { return this.ownerPassword; }
            set { this.ownerPassword = value; }
        }


        /// <summary>
        /// The user password.
        /// </summary>
        public string UserPassword
        {
            get { return this.userPassword; }
            set { this.userPassword = value; }
        }


        /// <summary>
        ///   The bit-flag that represents the permissions.
        /// </summary>
        public int Permissions
        {
            get { return this.permissions; }
            set { this.permissions = value; }
        }

        #endregion // Properties


        #region Permission manipulation
        /// <summary>
        /// Allow or deny printing.
        /// </summary>
        public void AllowPrinting(bool allowPrinting)
        {
            // The values 4, 8, 16 and 32 are the PDF permission bits 3 to 6.
            this.SetPermission(4, allowPrinting);
        }


        /// <summary>
        /// Allow or deny the changes of the file.
        /// </summary>
        public void AllowModifying(bool allowModifying)
        {
            this.SetPermission(8, allowModifying);
        }


        /// <summary>
        /// Allow or deny copying or extracting the content.
        /// </summary>
        public void AllowCopying(bool allowCopying)
        {
            this.SetPermission(16, allowCopying);
        }


        /// <summary>
        /// Allow or deny the adding or modifying of text annotations.
        /// </summary>
        public void AllowAnnotations(bool allowAnnotations)
        {
            this.SetPermission(32, allowAnnotations);
        }


        private void SetPermission(int permission, bool set)
        {
            // Only the given bit changes. For example, AllowPrinting(false) on the default -4
            // gives -8.
            if (set)
                this.permissions |= permission;
            else
                this.permissions &= ~permission;
        }

        #endregion Permission manipulation


        protected string ownerPassword;
        protected string userPassword;
        /// <summary>
        /// -4 has every bit set except the lowest two, so all permissions start granted and are
        /// denied one at a time.
        /// </summary>
        protected int permissions = -4;
    }
}
