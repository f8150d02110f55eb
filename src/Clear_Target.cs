namespace ShadowMapping
{
    /// <summary>
    /// What a stage asks the player to destroy: target_count types (1 or 2), each an enemy type
    /// (teki_no) and how many of it (teki_count).
    /// </summary>
    struct Clear_Target
    {
        public int target_count;
        public int teki_no1;
        public int teki_count1;
        public int teki_no2;
        public int teki_count2;
    }
}
