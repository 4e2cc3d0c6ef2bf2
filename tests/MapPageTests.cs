/*
 * Checks the pages GoogleMapService builds, with no form involved. It covers numbers under a
 * comma-decimal culture, the index each mark's click posts, a marker page with no items, and
 * escaping of text placed in the script.
 */
using System.Globalization;

namespace Localizacion.Tests
{
    public class MapPageTests
    {
        private readonly GoogleMapService _maps = new();

        [Fact]
        public void Route_page_holds_the_points_in_order_with_dot_decimals_under_a_comma_culture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // es-AR writes decimals with a comma. The culture is restored in finally so it does
            // not carry into later tests on the thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("es-AR");
            try
            {
                var page = _maps.BuildRouteMap(new List<GeoLocation>
                {
                    new() { Latitude = -34.6037, Longitude = -58.3816, Timestamp = new DateTime(2026, 5, 1), Hora = "08:00", Battery = 90.5 },
                    new() { Latitude = -34.6158, Longitude = -58.3733, Timestamp = new DateTime(2026, 5, 1), Hora = "09:00", Battery = 80 },
                }, "key");

                int first = page.IndexOf("{ lat: -34.6037, lng: -58.3816 }");
                int second = page.IndexOf("{ lat: -34.6158, lng: -58.3733 }");
                // Both points must appear, and the first must come earlier in the page, following
                // list order.
                Assert.True(first > 0 && second > first);
                // 90.5 is written with the invariant culture, not as 90,5.
                Assert.Contains("Batería: 90.5%", page);
                Assert.Contains("new google.maps.Polyline", page);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Marks_page_posts_each_markers_index_and_tells_types_apart()
        {
            var page = _maps.BuildHoraBioMap(new List<HoraBio>
            {
                new() { Latitude = -34.1, Longitude = -58.1, Tipo = 1, Time = new TimeSpan(8, 0, 0) },
                new() { Latitude = -34.2, Longitude = -58.2, Tipo = 2, Time = new TimeSpan(18, 0, 0) },
            }, "key");

            // Line ends are normalised because the verbatim page text keeps the source file's line
            // ends. Indices follow list order, 0 then 1.
            Assert.Contains("'1')\n        .addListener('click', function () { window.chrome.webview.postMessage(0); });", page.Replace("\r\n", "\n"));
            Assert.Contains("'2')\n        .addListener('click', function () { window.chrome.webview.postMessage(1); });", page.Replace("\r\n", "\n"));
        }

        [Fact]
        public void Markers_page_without_items_is_still_a_page_and_script_text_is_escaped()
        {
            var empty = _maps.BuildMarkersMap(new List<(double lat, double lng, string info)>(), "key");
            // The key goes through Uri.EscapeDataString, which leaves "key" unchanged. An empty
            // list still yields the whole page, just with no markers.
            Assert.Contains("maps/api/js?key=key&callback=initMap", empty);
            Assert.DoesNotContain("addMarker({", empty);

            var page = _maps.BuildMarkerMap(-34.5, -58.5, "Última posición de O'Brien", "<b>x</b>\n</script>", "key");
            Assert.Contains("'Última posición de O\\'Brien'", page);
            // The newline is written as \n and each "</" as "<\/", so the text cannot end the
            // script element early.
            Assert.Contains("'<b>x<\\/b>\\n<\\/script>'", page);
        }
    }
}
