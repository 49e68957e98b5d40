// The library in a few lines: a task with progress, then usage statistics sent to the server that
// WAF_STATS_URL names (the stand-in in stubs/StatsServer).
using System;
using Syromex.AppFramework.Collect;
using Syromex.AppFramework.Foundation;
using Syromex.AppFramework.Tasks;

static class Program
{
	static void Main()
	{
		CompositeAsyncTask task = new CompositeAsyncTask(delegate(CompositeAsyncTask self, object state)
		{
			self.SetProgress(50);
			return true;
		}, null);
		task.ProgressChanged += delegate(object sender, IProgressChangedEventArgs e) { Console.WriteLine("progress {0}%", e.ProgressPercentage); };
		Console.WriteLine("task result {0}", task.Start(true));

		USExpData.Start("example-app", 7, "1.0");
		WSDataUnit unit = new WSDataUnit("launch");
		unit.Append("screen", "main");
		unit.Append("count", 3);
		USExpData.Collect(unit);
		USExpData.Stop();
		Console.WriteLine(unit.GetContent());
	}
}
