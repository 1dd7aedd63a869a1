using Xunit;

// The tests share the process-wide statics DatabaseHelper.Connector and DataSchema.Instance.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
