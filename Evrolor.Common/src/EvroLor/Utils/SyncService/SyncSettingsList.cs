using System;
using System.Collections.Generic;
using System.Linq;

namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// Settings as loaded for one group (and context). The To... methods read the first setting
    /// stored under the given name or under another name of the same value, with the conversions
    /// of SyncSetting.
    /// </summary>
    public class SyncSettingsList : List<SyncSetting>
    {
        private SyncSetting Find(SyncSettingsEnum setting)
        {
            SyncSettingsEnum stored;
            return this.FirstOrDefault(s => Enum.TryParse(s.Setting, out stored) && stored == setting);
        }

        public bool ToBool(SyncSettingsEnum setting, bool defaultValue = false)
        {
            SyncSetting found = Find(setting);
            return found == null ? defaultValue : found.ToBool(defaultValue);
        }

        public int ToInt(SyncSettingsEnum setting, int defaultValue = 0)
        {
            SyncSetting found = Find(setting);
            return found == null ? defaultValue : found.ToInt(defaultValue).Value;
        }

        public double ToDouble(SyncSettingsEnum setting, double defaultValue = 0)
        {
            SyncSetting found = Find(setting);
            return found == null ? defaultValue : found.ToDouble(defaultValue);
        }

        public TimeSpan? ToTimeSpan(SyncSettingsEnum setting, TimeSpan? defaultValue = null)
        {
            SyncSetting found = Find(setting);
            return found == null ? defaultValue : found.ToTimeSpan(defaultValue);
        }

        public DateTime? ToDateTime(SyncSettingsEnum setting, DateTime? defaultValue = null)
        {
            SyncSetting found = Find(setting);
            return found == null ? defaultValue : found.ToDateTime(defaultValue);
        }

        /// <summary>
        /// The value as it is stored; the default when the setting is missing or its value null.
        /// </summary>
        public string ToMyString(SyncSettingsEnum setting, string defaultValue = "")
        {
            SyncSetting found = Find(setting);
            return found?.Value ?? defaultValue;
        }

        /// <summary>
        /// The e-mail templates in the list. A template is stored as settings of the group
        /// EmailTemplate whose context is the template's ID: EmailTemplateName,
        /// EmailTemplateSubject and EmailTemplate (the text).
        /// </summary>
        public IEnumerable<EmailTemplate> GetEmailTemplates()
        {
            string nameSetting = SyncSettingsEnum.EmailTemplateName.ToString();
            string subjectSetting = SyncSettingsEnum.EmailTemplateSubject.ToString();
            string textSetting = SyncSettingsEnum.EmailTemplate.ToString();

            List<EmailTemplate> templates = new List<EmailTemplate>();
            foreach (SyncSetting setting in this.Where(s => s.SettingsTyp == SyncSettingsTyp.EmailTemplate))
            {
                if (setting.Setting != nameSetting && setting.Setting != subjectSetting && setting.Setting != textSetting)
                    continue;

                EmailTemplate template = templates.FirstOrDefault(t => t.ID == setting.ContextId);
                if (template == null)
                {
                    template = new EmailTemplate { ID = setting.ContextId };
                    templates.Add(template);
                }
                if (setting.Setting == nameSetting)
                    template.Name = setting.Value;
                else if (setting.Setting == subjectSetting)
                    template.SubjectTemplate = setting.Value;
                else
                    template.Template = setting.Value;
            }
            return templates;
        }

        /// <summary>
        /// The template with that ID, or null when the list holds none.
        /// </summary>
        public EmailTemplate GetEmailTemplat(int id)
        {
            return GetEmailTemplates().FirstOrDefault(t => t.ID == id);
        }
    }
}
