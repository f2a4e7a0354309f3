namespace AudioCreation.soundfontFormat
{
    /// <summary>
    /// Generator ids of SoundFont 2 (the ones the synthesizer reads; any other id is kept as its
    /// number).
    /// </summary>
    public enum Generators
    {
        startAddrsOffset = 0,
        endAddrsOffset = 1,
        startloopAddrsOffset = 2,
        endloopAddrsOffset = 3,
        startAddrsCoarseOffset = 4,
        initialFilterFc = 8,
        initialFilterQ = 9,
        endAddrsCoarseOffset = 12,
        attackVolEnv = 34,
        releaseVolEnv = 38,
        instrument = 41,
        keyRange = 43,
        startloopAddrsCoarseOffset = 45,
        endloopAddrsCoarseOffset = 50,
        coarseTune = 51,
        fineTune = 52,
        sampleID = 53,
        sampleModes = 54,
        overridingRootKey = 58
    }
}
