using Xunit;

public class BuildTests
{
	[Fact]
	public void Stubs_assembly_loads()
	{
		Assert.NotNull(typeof(BuildTests).Assembly);
	}
}
