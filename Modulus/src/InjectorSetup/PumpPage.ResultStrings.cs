using Beltetro.Instrument;

namespace Modulus.InjectorSetup
{
	public partial class PumpPage
	{
		/// <summary>
		/// Adds the outcome of each pump step to its line in the progress list once the step has
		/// been passed or the page left: completed or skipped, and the chosen cycles of a custom
		/// flush. The tray step (sub-page 0) has no outcome.
		/// </summary>
		private void SetResultStrings()
		{
			// Starts again from the bare labels, because the appends below would otherwise pile up
			// on each call. Purge has no sub-values; its outcome is the page Result.
			SetSubValues();
			if (subValues == null)
				return;

			string[] values = subValues[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (Active && SubPageIndex <= i)
					continue;
				switch (SetupWizard.Actions)
				{
					case ActionOptions.prime:
						if (primeCompleted)
							values[i] += " " + SetupWizard.GetResString("completed");
						else
							values[i] += " " + SetupWizard.GetResString("skipped");
						break;
					case ActionOptions.flush:
						// Standard flush sub-pages 1 to 4 map to flags 0 to 3; a custom flush has the
						// cycles on sub-page 1 and the flushes on sub-page 2.
						if (SetupWizard.FlushType == FlushOptions.standard)
							values[i] += " " + StdFlushResult(i - 1);
						else if (i == 1)
							values[i] += " " + SetupWizard.FlushCycles.ToString();
						else
							values[i] += " " + CustomFlushResult();
						break;
				}
			}
		}
	}
}
