/*
 * Checks three parts of the OS abstraction directly, without an install. They are SystemPathItem
 * equality and ordering, the expansion of special folder names in path templates, and
 * GlobalLockObject across threads. OnAnotherThread runs an action on a background thread and
 * returns the exception it threw, or null. It fails the test if the thread has not ended within
 * ten seconds.
 */
using System;
using System.Reflection;
using System.Threading;
using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.OSAL.CommonLogic.RegistrationTools.Lock;
using Tortabex.Deployment.OSAL.IO;
using Xunit;

namespace Tortabex.Tests
{
    /// <summary>
    /// The OS abstraction (Tortabex.Deployment.OSAL) and its common providers
    /// (Tortabex.Deployment.OSAL.CommonLogic): path items, path templates, the registration lock.
    /// </summary>
    public class OsalTests
    {
        [Fact]
        public void PathItemsOfTheSameLengthAreDistinctAndSortByTheirText()
        {
            var a = new SystemPathItem(DirectoryType.FileSystem, "/opt/aa");
            var b = new SystemPathItem(DirectoryType.FileSystem, "/opt/bb");
            // Two paths of the same length that differ only in text must be unequal and sort as
            // their strings do, aa before bb; an equal path built separately must be equal.
            Assert.False(a.Equals(b));
            Assert.True(a.CompareTo(b) < 0 && b.CompareTo(a) > 0);
            Assert.True(a.Equals(new SystemPathItem(DirectoryType.FileSystem, "/opt/aa")));
        }

        [Fact]
        public void EveryNameOfASpecialFolderIsExpanded()
        {
            var documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var directories = OSALProvider.PlatformProvider.DirectoriesProvider;
            // Both names, Personal and MyDocuments, must give the folder Environment reports for
            // Personal, with the rest of the template kept.
            Assert.Equal(documents + "/x", directories.FormatPath("{Personal}/x", null));
            Assert.Equal(documents + "/x", directories.FormatPath("{MyDocuments}/x", null));
        }

        static Exception OnAnotherThread(Action action)
        {
            Exception thrown = null;
            // Catching inside the thread hands the exception back instead of leaving it unhandled
            // on that thread, and IsBackground keeps a stuck thread from holding the test run open
            // after Join gives up.
            var thread = new Thread(() => { try { action(); } catch (Exception e) { thrown = e; } }) { IsBackground = true };
            thread.Start();
            Assert.True(thread.Join(10000));
            return thrown;
        }

        [Fact]
        public void ALockHeldElsewhereFailsAfterTheTimeoutAndItsFinalizerDoesNotThrow()
        {
            // A fresh name per run keeps this lock apart from any other lock.
            var name = Guid.NewGuid().ToString("N");
            var held = new GlobalLockObject(new GlobalLockManager(name));
            try
            {
                // While this thread holds the lock, a second object under the same name, given 100
                // as its timeout, must fail with InvalidRegistryLockOperationException.
                Assert.IsType<InvalidRegistryLockOperationException>(OnAnotherThread(() => new GlobalLockObject(new GlobalLockManager(name), 100)));

                // The finalizer runs on a thread that does not own the lock.
                var finalize = typeof(GlobalLockObject).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance);
                // Finalize is protected, so it is reached through reflection; an Invoke that
                // returns without throwing makes OnAnotherThread give null.
                Assert.Null(OnAnotherThread(() => finalize.Invoke(held, null)));
            }
            finally { held.Manager.ReleaseLock(); }
        }
    }
}
