using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace Setup
{
    static class Program
    {
        private const string StartClassName = "Tortabex.Deployment.UI.StartProgram";

        private const string MainFunctionName = "SetupMain";

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (!ReferencesManager.Bind())
            {
                MessageBox.Show(string.Format("Runtime Error. Runtime binding failure"));
                return;
            }
            var sourcedir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var dllpath = Path.Combine(Path.Combine(sourcedir, "Runtime"), "UI.dll");
            if (!File.Exists(dllpath))
            {
                MessageBox.Show(string.Format("Runtime Error. Missing File : {0}", dllpath));
                return;
            }

            // LoadFile keeps UI.dll out of the load-from context, so its own references are not
            // probed from the Runtime folder by the loader; they reach the AssemblyResolve handler
            // installed by Bind, which must run before this line.
            var MainAssembly = Assembly.LoadFile(dllpath);//use loadfrom will cause the warning and the compatibility problem
            Type mytype = MainAssembly.GetType(StartClassName);
            if (mytype == null)
            {
                MessageBox.Show(string.Format("Runtime Error. Missing UI Start Class {0}", StartClassName));
                return;
            }
            // The method must be public static and take exactly (string[], string), matching the
            // argument array built below.
            var mymethod = mytype.GetMethod(MainFunctionName, BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof(string[]), typeof(string) }, null);
            if (mymethod == null)
            {
                MessageBox.Show(string.Format("Runtime Error. Missing UI Start Method {0}({1})", MainFunctionName, "string[]"));
                return;
            }
            try
            {
                // Exceptions thrown inside SetupMain arrive wrapped in TargetInvocationException,
                // and the whole chain is shown.
                mymethod.Invoke(null, new object[] { args, Path.Combine(sourcedir, "product.spkg") });
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Runtime Error. Exception:\n{0}", ex));
            }
        }
    }

    /// <summary>
    /// Manager Setup runtime references and load UI assemblies
    /// </summary>
    public static class ReferencesManager
    {
        /// <summary>
        /// Gets or sets the runtimes search paths.
        /// </summary>
        /// <value>
        /// The runtimes search paths.
        /// </value>
        private static List<string> RuntimesSearchPaths { get; set; }
        /// <summary>
        /// Initializes the <see cref="ReferencesManager"/> class.
        /// </summary>
        static ReferencesManager()
        {
            RuntimesSearchPaths = new List<string>();
            var sourcedir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            AppendSearchPath(sourcedir + Path.DirectorySeparatorChar + "Runtime");
        }
        /// <summary>
        /// Appends the search path.
        /// </summary>
        /// <param name="path">The path.</param>
        private static void AppendSearchPath(string path)
        {
            var di = new System.IO.DirectoryInfo(path);
            // Missing directories are skipped, so Bind's count check is the only sign that the
            // folder was not found.
            if (di.Exists) RuntimesSearchPaths.Add(di.FullName);
        }
        /// <summary>
        /// Binds this dependencies assembily references manager.
        /// </summary>
        /// <returns>return true is success otherwise return false</returns>
        public static bool Bind()
        {
            // The list is empty only when the Runtime folder beside the executable is absent, so
            // false means nothing could be resolved and the handler is never attached.
            if (RuntimesSearchPaths.Count < 1) return false;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            return true;
        }
        /// <summary>
        /// Resolves an assembly from the runtime search paths.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ResolveEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                // The display name is cut at the first comma, so version, culture and public key
                // token are ignored and any file with a matching simple name is returned.
                var assemblyname = args.Name.Split(',')[0];
                foreach (var searchpath in RuntimesSearchPaths)
                {
                    String path = searchpath + Path.DirectorySeparatorChar + assemblyname + ".dll";
                    // The first search path holding the file wins; an empty list or no match
                    // yields null, which lets the runtime report its normal load failure.
                    if (File.Exists(path)) return Assembly.LoadFile(path);
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
