namespace EvroLor.Utils
{
    /// <summary>
    /// A category of qualifications.
    /// </summary>
    public class SkillCategory
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
