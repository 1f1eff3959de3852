/*
 * Statistics entities for till sessions. The per-mode and per-product rows each tie a till
 * (CAISSE) to a session (JOURNAL) through fk_caisse and fk_journal, which fill JOURNAL's two
 * statistics collections. The per-client and sale-flow rows carry only a key.
 */
namespace Telrilor.Models
{
    public class STAToJOURoMODE
    {
        public int id { get; set; }
        public int fk_caisse { get; set; }
        public int fk_journal { get; set; }

        public CAISSE CAISSE { get; set; }
        public JOURNAL JOURNAL { get; set; }
    }

    public class STAToJOURoPRODUIT
    {
        public int id { get; set; }
        public int fk_caisse { get; set; }
        public int fk_journal { get; set; }

        public CAISSE CAISSE { get; set; }
        public JOURNAL JOURNAL { get; set; }
    }

    public class STAToJOURoCLIENT
    {
        public int id { get; set; }
    }

    public class STAToSALEoFLOW
    {
        public int id { get; set; }
    }
}
