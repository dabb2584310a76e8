/*
 * Declares the two storage profiles, administrator and limited user, and the one registration file
 * kind.
 */
namespace Tortabex.Deployment.OSAL.CommonLogic.Providers
{

    public abstract partial class BaseRegistrationProvider
    {
        protected enum RegistryKeyProfile
        {
            Administrator,
            LimitedUser
        }

        protected enum ProductRegistrationFileKind
        {
            Index
        }
    }
}
