/*
 * Defines the options a lighting layer can take: layer kinds, triggers, end conditions, starlight
 * tick counts, and preset duration and speed constants.
 */
namespace Ixtelin.ChromaCoreManager.Common {
    /// <summary>
    /// Each member's value equals its tick number, 1 to 13; members are listed in name order, so
    /// sorting by value differs from declaration order.
    /// </summary>
    public enum RzDurationStarlightTicks {
        TICK_1 = 1,
        TICK_10 = 10,
        TICK_11 = 11,
        TICK_12 = 12,
        TICK_13 = 13,
        TICK_2 = 2,
        TICK_3 = 3,
        TICK_4 = 4,
        TICK_5 = 5,
        TICK_6 = 6,
        TICK_7 = 7,
        TICK_8 = 8,
        TICK_9 = 9
    }

    public struct RzDurationValues {
        /// <summary>
        /// Breathing presets run short &lt; medium &lt; long, and even the shortest exceeds every
        /// reactive preset.
        /// </summary>
        public const double Breathing_Short = 6000.0;
        public const double Breathing_Medium = 14000.0;
        public const double Breathing_Long = 28000.0;
        public const double Reactive_Short = 500.0;
        public const double Reactive_Medium = 1500.0;
        public const double Reactive_Long = 2000.0;
    }

    public enum RzEndTypes {
        NONE,
        END_AFTER,
        NEVER,
        KEYPRESS
    }

    public enum RzLayerTypes {
        None,
        Breathing,
        Fire,
        Reactive,
        Ripple,
        SpectrumCycling,
        Starlight,
        Static,
        Wave
    }

    public struct RzSpeedValues {
        public const double Min = 1.0;
        public const double Slow = 20.0;
        public const double Medium = 50.0;
        public const double Fast = 80.0;
        public const double Max = 100.0;
    }

    public enum RzTriggerTypes {
        None,
        Keypress,
        Auto
    }
}
