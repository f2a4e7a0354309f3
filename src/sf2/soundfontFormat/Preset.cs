namespace AudioCreation.soundfontFormat
{
    /// <summary>
    /// Preset header (phdr record).
    /// </summary>
    public class Preset
    {
        private string presetName;
        private int wPreset;
        private int wBank;
        private int wPresetBagNdx;

        public string PresetName { get => presetName; set => presetName = value; }
        public int WPreset { get => wPreset; set => wPreset = value; }
        public int WBank { get => wBank; set => wBank = value; }
        /// <summary>
        /// Index of the first zone of the preset in the pbag list.
        /// </summary>
        public int WPresetBagNdx { get => wPresetBagNdx; set => wPresetBagNdx = value; }
    }
}
