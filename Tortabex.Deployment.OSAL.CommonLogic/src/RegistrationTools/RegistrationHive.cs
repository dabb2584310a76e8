/*
 * Opens a product registration database file, marked with a fixed type GUID and display name, and
 * exposes its products from the "registration/products" child of the content key.
 */
using System;
using Tortabex.Data.Models;

namespace Tortabex.Deployment.OSAL.CommonLogic.RegistrationTools
{
    public class RegistrationHive : DocumentObject
    {
        public RegistrationHive(string fileName, bool readOnly, string cacheDirectory = null) 
            : base(fileName, readOnly, cacheDirectory)
        {
            Database.EnsureSafeState = true;
        }

        protected override Guid DatabaseTypeIdentifier => new Guid("{32B852F0-667B-4F75-988B-CDD77A873E3F}");
        protected override string DatabaseTypeIdentifierName => "Tortabex's Product Registration File";

        /// <summary>
        /// Products is created after base initialization because it is built from ContentKey.
        /// </summary>
        protected override void DocumentInitialize()
        {
            base.DocumentInitialize();

            Products = new RegisteredProductsContainer(ContentKey.Child("registration/products"));
        }

        public RegisteredProductsContainer Products { get; private set; }
    }
}
