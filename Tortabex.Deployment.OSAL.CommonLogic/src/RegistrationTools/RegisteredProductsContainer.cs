/*
 * Holds registered products keyed by Guid. Each key maps to an entry name through its string form
 * and back, and each entry is wrapped as a RegisteredProduct. Guid.Empty is rejected as a key.
 */
using System;
using Tortabex.Data;
using Tortabex.Data.Models;

namespace Tortabex.Deployment.OSAL.CommonLogic.RegistrationTools
{
    public class RegisteredProductsContainer : ContainerObject<Guid, RegisteredProduct>
    {
        public RegisteredProductsContainer(IEntry key) : base(key)
        {
        }
        protected override Guid MapKeyForName(string name)
        {
            // A name that is not in Guid format throws FormatException here.
            return new Guid(name);
        }
        protected override string MapNameForKey(Guid key)
        {
            return key.ToString();
        }
        protected override void ValidateKey(Guid key)
        {
            base.ValidateKey(key);
            if (key == Guid.Empty)
                throw new ArgumentNullException("key");
        }
        protected override RegisteredProduct ObjectForKey(Guid key, IEntry entry)
        {
            return new RegisteredProduct(entry);
        }
    }
}
