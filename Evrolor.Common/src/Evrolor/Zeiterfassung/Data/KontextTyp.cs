namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// The kind of context settings and group links belong to. The id is what the database
    /// stores (kontextTypId); casting an id gives the matching instance, so instances compare by
    /// reference.
    /// </summary>
    public class KontextTyp
    {
        public static readonly KontextTyp Null = new KontextTyp(0, "Null");
        public static readonly KontextTyp Mitarbeiter = new KontextTyp(1, "Mitarbeiter");
        public static readonly KontextTyp Abteilung = new KontextTyp(2, "Abteilung");
        public static readonly KontextTyp Global = new KontextTyp(3, "Global");
        public static readonly KontextTyp Zeitprofil = new KontextTyp(4, "Zeitprofil");
        public static readonly KontextTyp KurzPausen = new KontextTyp(5, "KurzPausen");

        private static readonly KontextTyp[] alle = { Null, Mitarbeiter, Abteilung, Global, Zeitprofil, KurzPausen };

        private readonly string name;

        public int id { get; }

        private KontextTyp(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public bool IsMitarbeiter()
        {
            return this == Mitarbeiter;
        }

        public bool IsAbteilung()
        {
            return this == Abteilung;
        }

        public bool IsGlobal()
        {
            return this == Global;
        }

        public bool IsZeitprofil()
        {
            return this == Zeitprofil;
        }

        public bool IsKurzPausen()
        {
            return this == KurzPausen;
        }

        /// <summary>
        /// The instance stored under the given id; an unknown id gives Null.
        /// </summary>
        public static explicit operator KontextTyp(int id)
        {
            foreach (KontextTyp typ in alle)
            {
                if (typ.id == id)
                {
                    return typ;
                }
            }
            return Null;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
