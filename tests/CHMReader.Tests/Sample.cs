using System;
using System.Reflection;
using Xunit;

// The forms share the registry and the page file, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CHMReader.Tests
{
	/// <summary>
	/// The sample .chm that the tests read, and the forms' private fields.
	/// </summary>
	internal class Sample
	{
		public static string Path
		{
			get { return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.chm"); }
		}

		public static object Field(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
		}
	}
}
