using System;

// The module keeps process-wide state (singletons, the user-data root, the quote source), and Mono
// creates AppDomains unreliably from several threads at once: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Quote.Tests
{
    /// <summary>
    /// Runs a test body in a fresh AppDomain, so the module's singletons and static paths start anew
    /// over the given (or a new temporary) user-data root. Bodies must not capture locals.
    /// </summary>
    public static class Isolated
    {
        /// <summary>Mono's loader now and then fails on compiler-generated types in a new domain; such a run is tried again.</summary>
        private const string LoaderFault = "Recursive type definition detected";

        /// <summary>Now and then a new domain's first window cannot reach the X server; such a run is tried again.</summary>
        private const string DisplayFault = "Could not open display";

        public static void Run(Action body, string root = null)
        {
            for (int attempt = 1; ; attempt++)
            {
                var setup = AppDomain.CurrentDomain.SetupInformation;
                setup.ShadowCopyFiles = "false";
                var domain = AppDomain.CreateDomain("test-" + Guid.NewGuid().ToString("N"), null, setup);
                try
                {
                    domain.DoCallBack(new Runner(body, root).Go);
                    return;
                }
                catch (Exception ex) when (attempt < 3 && (ex.Message.Contains(LoaderFault) || ex.Message.Contains(DisplayFault)))
                {
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
            }
        }

        [Serializable]
        private class Runner
        {
            private readonly Action body;
            private readonly string root;

            public Runner(Action body, string root)
            {
                this.body = body;
                this.root = root;
            }

            public void Go()
            {
                try
                {
                    if (root != null)
                    {
                        BriviVik.Base.CommonWorkDatas.Root = root;
                        body();
                        return;
                    }
                    using (new TestRoot())
                    {
                        body();
                    }
                }
                catch (Exception ex)
                {
                    // Assertion exceptions cannot cross the domain boundary; their text can.
                    throw new Exception(ex.ToString());
                }
            }
        }
    }
}
