using Xunit;

// The tests share one UI thread, serial ports and files: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
