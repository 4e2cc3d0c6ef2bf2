namespace Localizacion
{
    using System;

    /// <summary>
    /// One clock-in mark of HORABIO. Tipo tells the kinds of mark apart; Foto is null when there
    /// is no photo.
    /// </summary>
    public class HoraBio
    {
        public double   Latitude  { get; set; }
        public double   Longitude { get; set; }
        public DateTime Date      { get; set; }
        public TimeSpan Time      { get; set; }
        public int      Tipo      { get; set; }
        public byte[]   Foto      { get; set; }
    }
}
