namespace Localizacion
{
    using System;

    /// <summary>
    /// One GPS point of UBICACION. Hora is the point's time as stored, in text.
    /// </summary>
    public class GeoLocation
    {
        public double   Latitude  { get; set; }
        public double   Longitude { get; set; }
        public DateTime Timestamp { get; set; }
        public string   Hora      { get; set; }
        public double   Battery   { get; set; }
    }
}
