/*
 * Builds an Entity Framework 6 context over a caller-supplied SQLite connection that exposes only
 * the point-of-sale part of the shared Telrilor model. The connection is handed to the base
 * context as owned, and the database initializer is switched off, so the SQLite file must already
 * hold tables with the exact names given in OnModelCreating. OnModelCreating does four things: it
 * pins table names, declares the foreign-key relationships among the mapped entities, removes
 * every other model type, and drops properties that have no column. EF6 normally builds this model
 * once per context type and caches it, so these rules apply to every instance.
 */
using System.Data.Entity;
using System.Data.SQLite;
using Telrilor.BusinessLogic;
using Telrilor.Caisse.Desktop.Infrastructure.SqlitePoc;
using Telrilor.Models;

namespace Telrilor.Caisse.Desktop.Infrastructure.SqliteDev {
  /// <summary>
  /// Tells EF to take provider and service settings from SqlitePocDbConfiguration instead of the
  /// application config, so the context can resolve the SQLite provider.
  /// </summary>
  [DbConfigurationType(typeof (SqlitePocDbConfiguration))]
  public class CaisseSqliteDbContext : DbContext {
    /// <summary>
    /// Passing true makes the context own the connection: disposing the context also disposes it,
    /// so callers must not reuse the connection afterwards. SetInitializer is static and keyed on
    /// the context type, so the null initializer below applies to every instance, not just this
    /// one.
    /// </summary>
    public CaisseSqliteDbContext(SQLiteConnection connection) : base(connection, true) {
      // Set db initializer to null in order to avoid db deletion and recreation.
      Database.SetInitializer<CaisseSqliteDbContext>(null);
    }

    /// <summary>
    /// Property names do not decide table names here; each set's table comes from the ToTable
    /// calls, e.g. the IMAGE entity in IMAGES maps to table "IMAGES" and PARAMETRE to "PARAMETRES".
    /// </summary>
    public DbSet<Article> Articles { get; set; }
    public DbSet<AspNetRole> AspNetRoles { get; set; }
    public DbSet<AspNetUserRole> AspNetUserRoles { get; set; }
    public DbSet<AspNetUser> AspNetUsers { get; set; }
    public DbSet<CAISSE> CAISSEs { get; set; }
    public DbSet<COUNTER> COUNTERs { get; set; }
    public DbSet<CREANCE> CREANCEs { get; set; }
    public DbSet<FAMILLE> FAMILLEs { get; set; }
    public DbSet<GENERAL_PARAMS> GENERAL_PARAMS { get; set; }
    public DbSet<IMAGE> IMAGES { get; set; }
    public DbSet<JOURNAL> JOURNALs { get; set; }
    public DbSet<MAGASIN> MAGASINs { get; set; }
    public DbSet<MARQUE> MARQUEs { get; set; }
    public DbSet<NATURE> NATUREs { get; set; }
    public DbSet<PAIEMENT> PAIEMENTs { get; set; }
    public DbSet<PARAMETRE> PARAMETRES { get; set; }
    public DbSet<POINToVENTE> POINToVENTEs { get; set; }
    public DbSet<PRODUIT> PRODUITs { get; set; }
    public DbSet<SHORTCUT> SHORTCUTs { get; set; }
    public DbSet<SOUSoFAMILLE> SOUSoFAMILLEs { get; set; }
    public DbSet<STAToJOURoCLIENT> STAToJOURoCLIENTs { get; set; }
    public DbSet<STAToJOURoMODE> STAToJOURoMODEs { get; set; }
    public DbSet<STAToJOURoPRODUIT> STAToJOURoPRODUITs { get; set; }
    public DbSet<STAToSALEoFLOW> STAToSALEoFLOWs { get; set; }
    public DbSet<STOCK> STOCKs { get; set; }
    public DbSet<TIER> TIERs { get; set; }
    public DbSet<TVA> TVAs { get; set; }
    public DbSet<UNITE> UNITEs { get; set; }
    public DbSet<VENTE> VENTEs { get; set; }

    /// <summary>
    /// Runs when EF first builds the model for this type, not on every construction, so changes
    /// here only show up in a new process.
    /// </summary>
    protected override void OnModelCreating(DbModelBuilder modelBuilder) {
      // With pluralizing off, any entity missing an explicit ToTable would default to its class
      // name. The explicit names below take precedence either way.
      modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();

      // These names must match the existing SQLite tables exactly, because nothing creates or
      // checks the schema. A mismatch shows up only as a failing query at run time.
      modelBuilder.Entity<Article>().ToTable("Article");
      modelBuilder.Entity<AspNetRole>().ToTable("AspNetRoles");
      modelBuilder.Entity<AspNetUserRole>().ToTable("AspNetUserRoles");
      modelBuilder.Entity<AspNetUser>().ToTable("AspNetUsers");
      modelBuilder.Entity<CAISSE>().ToTable("CAISSE");
      modelBuilder.Entity<COUNTER>().ToTable("COUNTER");
      modelBuilder.Entity<CREANCE>().ToTable("CREANCE");
      modelBuilder.Entity<FAMILLE>().ToTable("FAMILLE");
      modelBuilder.Entity<GENERAL_PARAMS>().ToTable("GENERAL_PARAMS");
      modelBuilder.Entity<IMAGE>().ToTable("IMAGES");
      modelBuilder.Entity<JOURNAL>().ToTable("JOURNAL");
      modelBuilder.Entity<MAGASIN>().ToTable("MAGASIN");
      modelBuilder.Entity<MARQUE>().ToTable("MARQUE");
      modelBuilder.Entity<NATURE>().ToTable("NATURE");
      modelBuilder.Entity<PAIEMENT>().ToTable("PAIEMENT");
      modelBuilder.Entity<PARAMETRE>().ToTable("PARAMETRES");
      modelBuilder.Entity<POINToVENTE>().ToTable("POINToVENTE");
      modelBuilder.Entity<PRODUIT>().ToTable("PRODUIT");
      modelBuilder.Entity<SHORTCUT>().ToTable("SHORTCUT");
      modelBuilder.Entity<SOUSoFAMILLE>().ToTable("SOUSoFAMILLE");
      modelBuilder.Entity<STAToJOURoCLIENT>().ToTable("STAToJOURoCLIENT");
      modelBuilder.Entity<STAToJOURoMODE>().ToTable("STAToJOURoMODE");
      modelBuilder.Entity<STAToJOURoPRODUIT>().ToTable("STAToJOURoPRODUIT");
      modelBuilder.Entity<STAToSALEoFLOW>().ToTable("STAToSALEoFLOW");
      modelBuilder.Entity<STOCK>().ToTable("STOCK");
      modelBuilder.Entity<TIER>().ToTable("TIER");
      modelBuilder.Entity<TVA>().ToTable("TVA");
      modelBuilder.Entity<UNITE>().ToTable("UNITE");
      modelBuilder.Entity<VENTE>().ToTable("VENTE");

      // HasRequired makes the foreign key non-nullable in the model, so a VENTE cannot be saved
      // without a JOURNAL and a TIER. Each WithMany names the collection on the other side, so
      // both ends describe one relationship instead of two.
      modelBuilder.Entity<VENTE>()
        .HasRequired(v => v.JOURNAL)
        .WithMany(j => j.VENTEs)
        .HasForeignKey(v => v.fk_journal);

      modelBuilder.Entity<VENTE>()
        .HasRequired(v => v.TIER)
        .WithMany(t => t.VENTEs)
        .HasForeignKey(v => v.FK_CLIENT);

      // Article is the sale line: it links one VENTE to one PRODUIT, and both links are mandatory.
      modelBuilder.Entity<Article>()
        .HasRequired(a => a.VENTE)
        .WithMany(v => v.Articles)
        .HasForeignKey(a => a.FK_VENTE);

      modelBuilder.Entity<Article>()
        .HasRequired(a => a.PRODUIT)
        .WithMany(p => p.Articles)
        .HasForeignKey(a => a.FK_PRODUIT);

      modelBuilder.Entity<PAIEMENT>()
        .HasRequired(p => p.VENTE)
        .WithMany(v => v.PAIEMENTs)
        .HasForeignKey(p => p.FK_VENTE);

      // HasOptional needs a nullable FK property. A payment with a null FK_CREANCE is saved
      // without a linked CREANCE.
      modelBuilder.Entity<PAIEMENT>()
        .HasOptional(p => p.CREANCE)
        .WithMany(c => c.PAIEMENTs)
        .HasForeignKey(p => p.FK_CREANCE);

      // A JOURNAL may exist without a CAISSE, while a CAISSE itself must belong to a POINToVENTE.
      modelBuilder.Entity<JOURNAL>()
        .HasOptional(j => j.CAISSE)
        .WithMany(c => c.JOURNALs)
        .HasForeignKey(j => j.FK_CAISSE);

      modelBuilder.Entity<CAISSE>()
        .HasRequired(c => c.POINToVENTE)
        .WithMany(p => p.CAISSEs)
        .HasForeignKey(c => c.FK_POINT_VENTE);

      // PRODUIT must have a NATURE and a UNITE. Its FAMILLE, SOUSoFAMILLE, TVA and MARQUE links
      // may be null.
      modelBuilder.Entity<PRODUIT>()
        .HasOptional(p => p.FAMILLE)
        .WithMany(f => f.PRODUITs)
        .HasForeignKey(p => p.fk_famille);

      modelBuilder.Entity<PRODUIT>()
        .HasOptional(p => p.SOUSoFAMILLE)
        .WithMany(sf => sf.PRODUITs)
        .HasForeignKey(p => p.fk_sous_famille);

      modelBuilder.Entity<PRODUIT>()
        .HasRequired(p => p.NATURE)
        .WithMany(n => n.PRODUITs)
        .HasForeignKey(p => p.fk_nature);

      modelBuilder.Entity<PRODUIT>()
        .HasRequired(p => p.UNITE)
        .WithMany(u => u.PRODUITs)
        .HasForeignKey(p => p.fk_unite);

      modelBuilder.Entity<PRODUIT>()
        .HasOptional(p => p.TVA)
        .WithMany(t => t.PRODUITs)
        .HasForeignKey(p => p.fk_tva);

      modelBuilder.Entity<PRODUIT>()
        .HasOptional(p => p.MARQUE)
        .WithMany(m => m.PRODUITs)
        .HasForeignKey(p => p.fk_marque);

      // MARQUE is the principal of two collections, PRODUITs and STOCKs, so each WithMany must
      // name the matching collection to keep the two relationships apart.
      modelBuilder.Entity<STOCK>()
        .HasOptional(s => s.MARQUE)
        .WithMany(m => m.STOCKs)
        .HasForeignKey(s => s.fk_marque);

      modelBuilder.Entity<SOUSoFAMILLE>()
        .HasOptional(sf => sf.FAMILLE)
        .WithMany(f => f.SOUSoFAMILLEs)
        .HasForeignKey(sf => sf.fk_famille);

      modelBuilder.Entity<SHORTCUT>()
        .HasRequired(s => s.CAISSE)
        .WithMany(c => c.SHORTCUTs)
        .HasForeignKey(s => s.fk_caisse);

      modelBuilder.Entity<SHORTCUT>()
        .HasRequired(s => s.PRODUIT)
        .WithMany(p => p.SHORTCUTs)
        .HasForeignKey(s => s.fk_produit);

      // Unlike PRODUIT, STOCK requires its TVA. Its TIER link goes through fk_fournisseur, a key
      // name that differs from the navigation name, so the explicit HasForeignKey is what connects
      // them.
      modelBuilder.Entity<STOCK>()
        .HasRequired(s => s.PRODUIT)
        .WithMany(p => p.STOCKs)
        .HasForeignKey(s => s.fk_produit);

      modelBuilder.Entity<STOCK>()
        .HasRequired(s => s.MAGASIN)
        .WithMany(m => m.STOCKs)
        .HasForeignKey(s => s.fk_magasin);

      modelBuilder.Entity<STOCK>()
        .HasRequired(s => s.TVA)
        .WithMany(t => t.STOCKs)
        .HasForeignKey(s => s.fk_tva);

      modelBuilder.Entity<STOCK>()
        .HasRequired(s => s.TIER)
        .WithMany(t => t.STOCKs)
        .HasForeignKey(s => s.fk_fournisseur);

      // TIER is the principal for VENTEs, STOCKs and CREANCEs, and each relationship uses its own
      // FK column.
      modelBuilder.Entity<CREANCE>()
        .HasRequired(c => c.TIER)
        .WithMany(t => t.CREANCEs)
        .HasForeignKey(c => c.FK_CLIENT);

      // Both STA entities configured here must reference a CAISSE and a JOURNAL, so their rows
      // cannot be saved until both keys are set.
      modelBuilder.Entity<STAToJOURoMODE>()
        .HasRequired(s => s.CAISSE)
        .WithMany(c => c.STAToJOURoMODEs)
        .HasForeignKey(s => s.fk_caisse);

      modelBuilder.Entity<STAToJOURoMODE>()
        .HasRequired(s => s.JOURNAL)
        .WithMany(j => j.STAToJOURoMODEs)
        .HasForeignKey(s => s.fk_journal);

      modelBuilder.Entity<STAToJOURoPRODUIT>()
        .HasRequired(s => s.CAISSE)
        .WithMany(c => c.STAToJOURoPRODUITs)
        .HasForeignKey(s => s.fk_caisse);

      modelBuilder.Entity<STAToJOURoPRODUIT>()
        .HasRequired(s => s.JOURNAL)
        .WithMany(j => j.STAToJOURoPRODUITs)
        .HasForeignKey(s => s.fk_journal);

      // AspNetUserRole is mapped as an explicit join entity with two required keys, so user–role
      // links are added or removed as AspNetUserRole rows, not through a direct collection.
      modelBuilder.Entity<AspNetUserRole>()
        .HasRequired(ur => ur.AspNetUser)
        .WithMany(u => u.AspNetUserRoles)
        .HasForeignKey(ur => ur.UserId);

      modelBuilder.Entity<AspNetUserRole>()
        .HasRequired(ur => ur.AspNetRole)
        .WithMany(r => r.AspNetUserRoles)
        .HasForeignKey(ur => ur.RoleId);

      // Ignoring these types removes them from the model. If a mapped entity reaches one of them
      // through a navigation property, EF would otherwise pull it in and expect a table that the
      // SQLite file does not have.
      modelBuilder.Ignore<AspNetUserLogin>();
      modelBuilder.Ignore<AspNetUserClaim>();
      modelBuilder.Ignore<ACHAT>();
      modelBuilder.Ignore<Adresse>();
      modelBuilder.Ignore<BANQUE>();
      modelBuilder.Ignore<BC>();
      modelBuilder.Ignore<BL>();
      modelBuilder.Ignore<BOM>();
      modelBuilder.Ignore<cite>();
      modelBuilder.Ignore<COMPTEoBANQUE>();
      modelBuilder.Ignore<country>();
      modelBuilder.Ignore<DETAILoACHAT>();
      modelBuilder.Ignore<DETAILoBC>();
      modelBuilder.Ignore<DETAILoBL>();
      modelBuilder.Ignore<DETAILoBLoSTOCK>();
      modelBuilder.Ignore<DETAILoBOM>();
      modelBuilder.Ignore<DETAILoFACTURE>();
      modelBuilder.Ignore<DETAILoINVENTAIRE>();
      modelBuilder.Ignore<DETAILoMOUVEMENT>();
      modelBuilder.Ignore<DETAILoOP>();
      modelBuilder.Ignore<DETAILoREQUISITION>();
      modelBuilder.Ignore<DETAILoRETOUR>();
      modelBuilder.Ignore<DETAILoRETOURoFOURNISSEUR>();
      modelBuilder.Ignore<DETAILoRQoSTOCK>();
      modelBuilder.Ignore<DETAILoTRANSFERT>();
      modelBuilder.Ignore<DETAILoVENTE>();
      modelBuilder.Ignore<DOMAINE>();
      modelBuilder.Ignore<EXERCICE>();
      modelBuilder.Ignore<FACTURE>();
      modelBuilder.Ignore<INVENTAIRE>();
      modelBuilder.Ignore<LIEUoSTOCKAGE>();
      modelBuilder.Ignore<LIGNEoPRODUCTION>();
      modelBuilder.Ignore<LogTable>();
      modelBuilder.Ignore<MODULE>();
      modelBuilder.Ignore<MOUVEMENT>();
      modelBuilder.Ignore<OP>();
      modelBuilder.Ignore<PREVENT_CANCEL_BL>();
      modelBuilder.Ignore<PREVENT_CANCEL_REQUISITION>();
      modelBuilder.Ignore<PRIX>();
      modelBuilder.Ignore<PRIXoTIER>();
      modelBuilder.Ignore<PRODUCTION>();
      modelBuilder.Ignore<PRODUIToMAGASIN>();
      modelBuilder.Ignore<REQUISITION>();
      modelBuilder.Ignore<RETOUR>();
      modelBuilder.Ignore<RETOURoFOURNISSEUR>();
      modelBuilder.Ignore<ROLE_RULES>();
      modelBuilder.Ignore<sysdiagram>();
      modelBuilder.Ignore<TARIFoCLIENT>();
      modelBuilder.Ignore<TRANSFERT>();
      modelBuilder.Ignore<TRASH>();
      modelBuilder.Ignore<USERoDOMAINE>();
      modelBuilder.Ignore<USERoMAGASIN>();
      modelBuilder.Ignore<USERoPOINToVENTE>();
      modelBuilder.Ignore<USERoMODULE>();
      modelBuilder.Ignore<ville>();
      modelBuilder.Ignore<OLD_MP>();
      modelBuilder.Ignore<PRODUIT_BAK>();
      modelBuilder.Ignore<DASHBOARD>();
      modelBuilder.Ignore<VIEWoCREANCE>();
      modelBuilder.Ignore<VIEWoPRODUIToCLIENT>();
      modelBuilder.Ignore<VIEWoPRODUIToFOURNISSEUR>();
      modelBuilder.Ignore<VIEWoRETOURoCLIENT>();
      modelBuilder.Ignore<VIEWoRETOURoFOURNISSEUR>();
      // C__MigrationHistory is excluded too, so EF never queries it through this model.
      modelBuilder.Ignore<C__MigrationHistory>();

      // These properties get no column, so their values are neither read from nor written to
      // SQLite.
      modelBuilder.Entity<TIER>()
        .Ignore(t => t.DoubleRole);

      modelBuilder.Entity<FAMILLE>()
        .Ignore(f => f.DisplayOnCaisse);

      modelBuilder.Entity<FAMILLE>()
        .Ignore(f => f.DefaultImage);

      modelBuilder.Entity<SOUSoFAMILLE>()
        .Ignore(sf => sf.DisplayOnCaisse);

      modelBuilder.Entity<PRODUIT>()
        .Ignore(p => p.DefaultImage);

      modelBuilder.Entity<PRODUIT>()
        .Ignore(p => p.TypeProduitString);

      modelBuilder.Entity<CAISSE>()
        .Ignore(c => c.Familles);

	  // The CLR property image1 is stored in a column named "image".
	  modelBuilder.Entity<IMAGE>()
        .Property(i => i.image1)
        .HasColumnName("image");

	  // The image links are dropped from both ends, on PRODUIT, FAMILLE and SOUSoFAMILLE and on
	  // IMAGE. If only one end were ignored, EF could still find the other end and infer a
	  // one-sided relationship, along with a link table or column the schema lacks.
	  modelBuilder.Entity<PRODUIT>()
		.Ignore(p => p.IMAGES);

	  modelBuilder.Entity<FAMILLE>()
		.Ignore(f => f.IMAGES);

	  modelBuilder.Entity<SOUSoFAMILLE>()
		.Ignore(sf => sf.IMAGES);

	  modelBuilder.Entity<IMAGE>()
		.Ignore(i => i.PRODUITs);

	  modelBuilder.Entity<IMAGE>()
		.Ignore(i => i.FAMILLEs);

	  modelBuilder.Entity<IMAGE>()
		.Ignore(i => i.SOUSoFAMILLEs);

	  // Runs after the custom configuration. The base implementation adds no mappings of its own.
	  base.OnModelCreating(modelBuilder);
    }
  }
}
