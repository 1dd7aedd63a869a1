using Xunit;

// The tests share the process-wide statics of ApplicationOptions, ServiceProvider and LogManager.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
