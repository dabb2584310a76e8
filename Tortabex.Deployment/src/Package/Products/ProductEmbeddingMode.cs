/*
 * Two ways a product can be embedded: standalone or merged.
 */
namespace Tortabex.Deployment.Package.Products
{
  public enum ProductEmbeddingMode
  {
    Standalone,
    Merged
  }
}
