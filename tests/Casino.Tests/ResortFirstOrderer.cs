using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("ResortFirstOrderer", "Casino.Tests")]

/// <summary>
/// Runs the resort's tests first, the others in their usual order after them: after the friend
/// list's requests the server stand-in's answers slow to about ten seconds each (not yet
/// understood), too slow for the resort to load within the tests' waits.
/// </summary>
public class ResortFirstOrderer : ITestCollectionOrderer
{
	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
	{
		return testCollections.OrderBy(collection => collection.DisplayName.Contains("ResortTests") ? 0 : 1);
	}
}
