/*
 * Keeps a postponement period in ApplicationSettings. SetUpdateDelay records the current time and
 * a duration and saves them. GetUpdateDelay reloads settings from file and returns that time plus
 * the duration. TimeToAskAgain compares the result with now and, once it has passed, zeroes the
 * duration. A successful reload replaces the held settings, so later saves write the reloaded
 * object.
 */
using System;
using Dorrilia.Plugins.Excel.GUI.Settings;
using Dorrilia.Plugins.Logging.ProcessMetrics;


namespace Dorrilia.Plugins.Excel.GUI.Utils {
  public class AdvInstallerUpdateDelayHelperSettings {
    private readonly IProcessLogGenerator _log;
    private ApplicationSettings _settings;

    public AdvInstallerUpdateDelayHelperSettings(ApplicationSettings settings, IProcessLogGenerator logGen) {
      _settings = settings;
      _log = logGen;
    }

    private void SetUpdateDelayDuration(TimeSpan duration) {
      // Default to 10 days if value is invalid
      if (duration.TotalSeconds == 0) {
        TimeSpan td = new TimeSpan(10, 0, 0, 0);
        _settings.UpdateDelayDuration = td;
      } else {
        _settings.UpdateDelayDuration = duration;
      }
    }

    private void RefreshSettings() {
      ApplicationSettings loaded = ApplicationSettings.LoadFromFile(_settings.Filename, _log, false);
      if (loaded != null)
        _settings = loaded;
    }

    public DateTime GetUpdateDelay() {
      RefreshSettings();

      if (_settings == null)
        return DateTime.Now;

      DateTime beforeDate = _settings.UpdateDelayDate;
      TimeSpan up = _settings.UpdateDelayDuration;
      // Example: a delay set at noon with a 10-day duration ends at noon ten days later. After
      // ClearUpdateDelay the duration is zero, so the end equals the set time.
      DateTime upDate = beforeDate.Add(up);

      return upDate;
    }

    public void SetUpdateDelay(TimeSpan delay) {
      _settings.UpdateDelayDate = DateTime.Now;
      SetUpdateDelayDuration(delay);
      _settings.Save();
    }

    public void ClearUpdateDelay() {
      if (_settings != null) {
        _settings.UpdateDelayDuration = TimeSpan.Zero;
        _settings.Save();
      }
    }

    public bool TimeToAskAgain() {
      DateTime upDate = GetUpdateDelay();
      DateTime? nullableUpdateDate = upDate;

      if ((nullableUpdateDate != null) && (nullableUpdateDate > DateTime.Now))
        return false;

      // With the duration at zero, later calls return the already-past set time and keep answering
      // true until a new delay is set.
      ClearUpdateDelay();
      return true;
    }

  }
}
