/*
 * Holds skills as a named list type; all its members come from List.
 */
using System.Collections.Generic;

namespace EvroLor.Utils
{
    public class SkillList : List<Skill>
    {
    }
}
