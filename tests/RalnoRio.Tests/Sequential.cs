using Xunit;

namespace RalnoRio.Tests
{
    // Tests that change the current directory or static lists run one at a time.
    [CollectionDefinition("Sequential", DisableParallelization = true)]
    public class SequentialCollection
    {
    }
}
