/*
 * Merges several weighted progress sources into one percentage and logs it at Info level. Each
 * GetReporter call registers one component. Its callback scales the value to that component's
 * share of totalPct, then logs the rounded sum of all shares, but only when that sum has changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Logging;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public class ProgressReport
    {
        private int _progress;
        private readonly List<ProgressItem> _components = new List<ProgressItem>();

        public Action<long> GetReporter(long totalValue, double totalPct)
        {
            ProgressItem component = new ProgressItem();
            _components.Add(component);
            return value =>
            {
                // Example: with totalValue 200 and totalPct 50, a value of 80 gives a weight of
                // 20, and a value of 300 is clamped to 200, giving 50.
                component.Weight = Math.Max(Math.Min(value, totalValue), 0) * totalPct / totalValue;
                Report(Convert.ToInt32(_components.Sum(c => c.Weight)));
            };
        }

        public void ReportCompleted()
        {
            Report(100);
        }

        private void Report(int progress)
        {
            if (_progress != progress)
            {
                _progress = progress;
                Log.WriteLine(LogLevels.Info, progress.ToString());
            }
        }

        internal class ProgressItem
        {
            public double Weight { get; set; }
        }
    }
}
