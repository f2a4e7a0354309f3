using System.Collections.Generic;

namespace WelteRix.musicxmlUtilities
{
    /// <summary>
    /// One measure column of the score: the measure of each showable part, the items that sound
    /// together grouped by instant with each instant's onset, the column's duration, the
    /// attributes repeated when a line starts with it, and its barlines.
    /// </summary>
    public class MeasureRepresentation
    {
        private List<scorepartwisePartMeasure> measures = new List<scorepartwisePartMeasure>();
        private List<List<object>> measureData = new List<List<object>>();
        private List<double> duracionesAcumuladas = new List<double>();
        private double measureDuration;
        private List<object> newLineMeasureData = new List<object>();
        private List<barline> barlines = new List<barline>();

        public List<scorepartwisePartMeasure> getMeasures()
        {
            return measures;
        }

        public List<List<object>> getMeasureData()
        {
            return measureData;
        }

        public List<double> getDuracionesAcumuladas()
        {
            return duracionesAcumuladas;
        }

        public double getMeasureDuration()
        {
            return measureDuration;
        }

        public void setMeasureDuration(double measureDuration)
        {
            this.measureDuration = measureDuration;
        }

        public List<object> getNewLineMeasureData()
        {
            return newLineMeasureData;
        }

        public List<barline> getBarlines()
        {
            return barlines;
        }
    }
}
