namespace EvroLor.Utils
{
    /// <summary>
    /// A qualification of a category, and how available its holders are (percent).
    /// </summary>
    public class Skill
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool Active { get; set; }

        public int Availability { get; set; }

        public SkillCategory Category { get; set; } = new SkillCategory();
    }
}
