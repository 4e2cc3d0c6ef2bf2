namespace Localizacion
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net;
    using System.Text;

    /// <summary>
    /// Writes each map as one HTML page that loads the Google Maps JavaScript API with the given
    /// key. Numbers are written with the invariant culture, so a Spanish locale still gives
    /// "-34.6037" in the script.
    /// </summary>
    public class GoogleMapService : IMapService
    {
        public string GetEmptyMap(string apiKey) => Page(apiKey, string.Empty);

        public string BuildMarkerMap(double lat, double lng, string title, string info, string apiKey) =>
            Page(apiKey, $@"
    var p = {LatLng(lat, lng)};
    addMarker(p, {Js(title)}, {Js(info)}, null);
    map.setCenter(p);
    map.setZoom(16);");

        public string BuildMarkersMap(List<(double lat, double lng, string info)> markers, string apiKey)
        {
            var sb = new StringBuilder();
            foreach (var (lat, lng, info) in markers)
                sb.Append($@"
    addMarker({LatLng(lat, lng)}, null, {Js(info)}, null);");
            return Page(apiKey, sb.ToString() + FitBounds);
        }

        public string BuildRouteMap(List<GeoLocation> points, string apiKey)
        {
            var sb = new StringBuilder(@"
    var path = [];");
            foreach (var g in points)
            {
                string info = $"<b>{g.Timestamp:yyyy-MM-dd}</b><br/>Hora: {WebUtility.HtmlEncode(g.Hora)}<br/>Batería: {g.Battery.ToString(CultureInfo.InvariantCulture)}%";
                sb.Append($@"
    path.push({LatLng(g.Latitude, g.Longitude)});
    addMarker(path[path.length - 1], null, {Js(info)}, null);");
            }
            sb.Append(@"
    new google.maps.Polyline({ path: path, map: map, strokeColor: '#1565c0', strokeWeight: 3 });");
            return Page(apiKey, sb.ToString() + FitBounds);
        }

        public string BuildHoraBioMap(List<HoraBio> points, string apiKey)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < points.Count; i++)
            {
                var h = points[i];
                string info = $"<b>Tipo {h.Tipo}</b><br/>{h.Date:yyyy-MM-dd} {h.Time:hh\\:mm\\:ss}";
                // A click on the marker asks Form1 for the photo of mark i.
                sb.Append($@"
    addMarker({LatLng(h.Latitude, h.Longitude)}, null, {Js(info)}, {Js(h.Tipo.ToString(CultureInfo.InvariantCulture))})
        .addListener('click', function () {{ window.chrome.webview.postMessage({i}); }});");
            }
            return Page(apiKey, sb.ToString() + FitBounds);
        }

        private const string FitBounds = @"
    if (!bounds.isEmpty()) map.fitBounds(bounds);";

        private static string LatLng(double lat, double lng) =>
            $"{{ lat: {lat.ToString("R", CultureInfo.InvariantCulture)}, lng: {lng.ToString("R", CultureInfo.InvariantCulture)} }}";

        /// <summary>A JavaScript string literal holding s, or null.</summary>
        private static string Js(string s) =>
            s == null ? "null" : "'" + s.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r")
                                        .Replace("\n", "\\n").Replace("</", "<\\/") + "'";

        private static string Page(string apiKey, string body) => $@"<!DOCTYPE html>
<html>
<head>
<meta charset=""utf-8"">
<style>html, body, #map {{ height: 100%; margin: 0; padding: 0; }}</style>
</head>
<body>
<div id=""map""></div>
<script>
function initMap() {{
    var map = new google.maps.Map(document.getElementById('map'), {{ center: {{ lat: -34.6037, lng: -58.3816 }}, zoom: 12 }});
    var infoWindow = new google.maps.InfoWindow();
    var bounds = new google.maps.LatLngBounds();
    function addMarker(position, title, html, label) {{
        var marker = new google.maps.Marker({{ position: position, map: map, title: title, label: label }});
        bounds.extend(position);
        marker.addListener('click', function () {{ infoWindow.setContent(html); infoWindow.open(map, marker); }});
        return marker;
    }}{body}
}}
</script>
<script src=""https://maps.googleapis.com/maps/api/js?key={Uri.EscapeDataString(apiKey ?? string.Empty)}&callback=initMap"" async defer></script>
</body>
</html>";
    }
}
