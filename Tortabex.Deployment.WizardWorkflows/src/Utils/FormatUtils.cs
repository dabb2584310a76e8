/*
 * Turns a byte count into text with two decimals and a unit, dividing by 1024 up to three times.
 */
namespace Tortabex.Deployment.WizardWorkflows.Utils
{
    public static class FormatUtils
    {
        public static string FormatSize(long size)
        {
            string unit = " o";
            float res = size;
            // Each step needs strictly more than 1024, so 1024 stays unscaled, while 1536 becomes
            // 1.5 and prints as "1.50" with " Ko".
            if (res > 1024)
            {
                res = res / 1024;
                unit = " Ko";
            }
            if (res > 1024)
            {
                res = res / 1024;
                unit = " Mo";
            }
            if (res > 1024)
            {
                res = res / 1024;
                unit = " Go";
            }
            return string.Format("{0} {1}", res.ToString("#.00"), unit);
        }
    }
}
