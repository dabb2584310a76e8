/*
 * Stores a product's uninstall, modify and reinstall command lines as values of one entry. Each
 * returns an empty string when it has never been set, so callers can test for empty instead of
 * null.
 */
#region Using Directives
using System;

using Tortabex.Data;
using Tortabex.Data.Models;
#endregion

namespace Tortabex.Deployment.Package.Objects
{
    public class ProductActionsCommandLines : KeyObject
    {
        public ProductActionsCommandLines(IEntry key)
            : base(key)
        {
        }

        public string CommandLine_Uninstall
        {
            get { return Get("CommandLine_Uninstall", string.Empty); }
            set { Set("CommandLine_Uninstall", value); }
        }


        public string CommandLine_Modify
        {
            get { return Get("CommandLine_Modify", String.Empty); }
            set { Set("CommandLine_Modify", value); }
        }

        public string CommandLine_ReInstall
        {
            get { return Get("CommandLine_ReInstall", String.Empty); }
            set { Set("CommandLine_ReInstall", value); }
        }
    }
}
