using Xunit;

// One client per process: the main window, the schema and the connector are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
