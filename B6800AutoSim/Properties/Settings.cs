using System.Configuration;

namespace B6800AutoSim.Properties
{
    /// <summary>
    /// The program's stored user settings; Save() keeps them for the next start.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ReplaceSpaceWithS
        {
            get => (bool)this[nameof(ReplaceSpaceWithS)];
            set => this[nameof(ReplaceSpaceWithS)] = value;
        }
    }
}
