using System.Configuration;
using System.Drawing;

namespace MelviNix.Properties
{
    /// <summary>Impostazioni utente: posizione e dimensione della finestra dello storico.</summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("0, 0")]
        public Point ReportsHistoryViewLocation
        {
            get => (Point)this[nameof(ReportsHistoryViewLocation)];
            set => this[nameof(ReportsHistoryViewLocation)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0, 0")]
        public Size ReportsHistoryViewSize
        {
            get => (Size)this[nameof(ReportsHistoryViewSize)];
            set => this[nameof(ReportsHistoryViewSize)] = value;
        }
    }
}
