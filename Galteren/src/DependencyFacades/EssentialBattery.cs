/*
 * Watches battery changes while unplugged. It raises LowPower once when the charge falls below 10
 * percent and CriticallyLowPower once when it falls below 5. The static constructor subscribes
 * BatteryChangedResponse to the backing battery's Changed event, so listening starts on first use
 * of the class. Two static flags remember which warnings have fired until the level recovers.
 */
using System;
using Galteren.TestingFacade;
using Xamarin.Essentials;

namespace Galteren.DependencyFacades
{
    public class EssentialBattery
    {
        /// <summary>
        /// Both thresholds are percentages, matching ChargeLevel, which the backing battery reports
        /// on a 0–100 scale.
        /// </summary>
        internal const int lowBatteryThreshold = 5;
        internal const int warningThreshold = 10;
        static bool lowPowerWarned = false;
        static bool criticallyLowPowerWarned = false;
        private static double PercentLeft => backingBattery.ChargeLevel;
        private static BatteryState Status => backingBattery.State;
        private static readonly IBattery backingBattery;
        public static event EventHandler<BatteryInfoChangedEventArgs> LowPower;

        private static void OnLowPower(object sender, BatteryInfoChangedEventArgs e)
        {
            LowPower?.Invoke(sender, e);
        }

        public static event EventHandler<BatteryInfoChangedEventArgs> CriticallyLowPower;

        private static void OnCriticallyLowPower(object sender, BatteryInfoChangedEventArgs e)
        {
            CriticallyLowPower?.Invoke(sender, e);
        }

        private static event EventHandler<BatteryInfoChangedEventArgs> Changed
        {
            add { backingBattery.Changed += value; }
            remove { backingBattery.Changed -= value; }
        }

        private static void BatteryChangedResponse(object sender, BatteryInfoChangedEventArgs e)
        {
            // While charging, the flags stay as they were, so after unplugging a warning already
            // given is not repeated unless the level had recovered first.
            if (IsCharging()) { return;  }
            // For example, 12 to 9 raises LowPower, and 9 to 4 raises CriticallyLowPower. Going
            // from 4 to 7 raises nothing, because lowPowerWarned is still set, but it clears the
            // critical flag, so 7 to 3 raises CriticallyLowPower again.
            if (PercentLeft < lowBatteryThreshold)
            {
                lowPowerWarned = true;
                if (!criticallyLowPowerWarned)
                {
                    criticallyLowPowerWarned = true;
                    OnCriticallyLowPower(sender, e);
                }
            }
            else if (PercentLeft < warningThreshold)
            {
                criticallyLowPowerWarned = false;
                if (!lowPowerWarned)
                {
                    lowPowerWarned = true;
                    OnLowPower(sender, e);
                }
            }
            // Else - above threshold, so no warning (or turn off existing warnings)
            else
            {
                criticallyLowPowerWarned = false;
                lowPowerWarned = false;
            }
        }

        static EssentialBattery()
        {
            backingBattery = BackingFactory.Create<IBattery>(new CrossPluginBattery());

            Changed += BatteryChangedResponse;
        }

        public static bool HasEnoughPower()
        {
            bool isLowPower = PercentLeft < lowBatteryThreshold;
            bool isCharging = IsCharging();
            // True at or above 5 percent, or at any level while charging; for example, 3 percent
            // unplugged gives false.
            return !(isLowPower) || (isCharging);
        }
        private static bool IsCharging()
        {
            return backingBattery.IsCharging();
        }
    }

    internal class CrossPluginBattery : IBattery
    {
        /// <summary>
        /// Xamarin.Essentials gives ChargeLevel as a fraction, so it is scaled by 100, and Math.Abs
        /// keeps the result non-negative. Both setters throw.
        /// </summary>
        double IBattery.ChargeLevel { get => Math.Abs(Battery.ChargeLevel * 100); set => throw new Exception("shouldn't set this property"); }
        BatteryState IBattery.State { get => Battery.State; set => throw new Exception("shouldn't set this property"); }
        event EventHandler<BatteryInfoChangedEventArgs> IBattery.Changed
        {
            add => Battery.BatteryInfoChanged += value;
            remove => Battery.BatteryInfoChanged -= value;
        }

        bool IBattery.IsCharging()
        {
            return ((IBattery)this).State == BatteryState.Charging;
        }
    }
}
