/*
 * Describes battery access: settable charge level and state, a Changed event with
 * Xamarin.Essentials battery info, and a charging check.
 */
using System;
using Xamarin.Essentials;


namespace Galteren.DependencyFacades
{
    internal interface IBattery
    {
        double ChargeLevel { get; set; }
        BatteryState State { get; set; }

        event EventHandler<BatteryInfoChangedEventArgs> Changed;

        bool IsCharging();
    }
}
