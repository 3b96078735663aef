using System.Collections.ObjectModel;
using EvroLor.Utils;

namespace Evrolor.Common
{
    /// <summary>
    /// A node of the skill tree: the root, a category or a skill. Categories hold their skills in
    /// SkillsVM.
    /// </summary>
    public class SkillVM
    {
        public NodeTypeSkill NodeType { get; }

        public int ID { get; set; }

        public string Name { get; set; }

        public bool Active { get; set; }

        public int Availability { get; set; }

        /// <summary>
        /// The category of a skill, or the category a category node stands for.
        /// </summary>
        public SkillCategory Category { get; }

        /// <summary>
        /// How many users currently have the skill.
        /// </summary>
        public int CurrentAttendance { get; set; }

        public bool isChecked { get; set; }

        public ObservableCollection<SkillVM> SkillsVM { get; } = new ObservableCollection<SkillVM>();

        /// <summary>
        /// The two texts of the yes/no choice the skill list shows for a category (yes first).
        /// </summary>
        public string[] cboYesNo { get; } = new string[2];

        /// <summary>
        /// The root of a tree; it holds the category nodes.
        /// </summary>
        public SkillVM()
        {
        }

        public SkillVM(SkillCategory kategorie)
        {
            NodeType = NodeTypeSkill.Category;
            Category = kategorie;
            ID = kategorie.ID;
            Name = kategorie.Name;
        }

        public SkillVM(Skill skill)
        {
            NodeType = NodeTypeSkill.Skill;
            Category = skill.Category;
            ID = skill.ID;
            Name = skill.Name;
            Active = skill.Active;
            Availability = skill.Availability;
        }

        /// <summary>
        /// Adds the node that collects the skills without a category (category id 0).
        /// </summary>
        public void SetNoCategoryNode()
        {
            SkillsVM.Add(new SkillVM(new SkillCategory()));
        }
    }
}
