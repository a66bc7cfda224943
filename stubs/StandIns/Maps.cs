// Stand-in for Xamarin.Forms.Maps, the map control that a phone's renderer draws. Here the map
// only holds what the page sets on it; a tap on a pin reaches the page through SendMarkerClick.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    // The map draws nothing, so a region is only a name for the calls that set it.
    public struct Distance
    {
        public static Distance FromKilometers(double kilometers) => default;
    }

    public sealed class MapSpan
    {
        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan();
    }

    public class PinClickedEventArgs : EventArgs
    {
    }

    public class Pin
    {
        public Position Position { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }

        public event EventHandler<PinClickedEventArgs> MarkerClicked;

        public void SendMarkerClick() => MarkerClicked?.Invoke(this, new PinClickedEventArgs());
    }

    public class Map : View
    {
        public MapType MapType { get; set; }

        public IList<Pin> Pins { get; } = new List<Pin>();

        // A renderer would move the camera here; there is none.
        public void MoveToRegion(MapSpan mapSpan)
        {
        }
    }
}
