/*
 * Holds skill categories as a named list type that adds nothing to List.
 */
using System.Collections.Generic;

namespace EvroLor.Utils
{
    public class SkillCategoryList : List<SkillCategory>
    {
    }
}
