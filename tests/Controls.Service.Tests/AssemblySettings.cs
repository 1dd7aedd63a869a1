using Xunit;

// The tests share the process-wide statics of ApplicationOptions, Options and ServiceProvider.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
