namespace Localizacion
{
    using System.Collections.Generic;

    /// <summary>
    /// Builds whole HTML pages with a Google map, for the WebView2 control to show.
    /// </summary>
    public interface IMapService
    {
        string GetEmptyMap(string apiKey);
        string BuildMarkerMap(double lat, double lng, string title, string info, string apiKey);
        string BuildMarkersMap(List<(double lat, double lng, string info)> markers, string apiKey);
        string BuildRouteMap(List<GeoLocation> points, string apiKey);
        string BuildHoraBioMap(List<HoraBio> points, string apiKey);
    }
}
