// The stand-in engine and the scripts' singletons are static: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
