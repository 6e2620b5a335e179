namespace GGJ21 {
    /// <summary>
    /// What a CDistraction does to a minion that takes it: go to it, run from it, or stand
    /// stunned.
    /// </summary>
    public enum CDistractionType {
        ATTRACT,
        SCARE,
        STUN
    }
}
