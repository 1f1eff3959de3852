using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.SQLite;

namespace Telrilor.Caisse.Desktop.Infrastructure.SqlitePoc
{
    /// <summary>
    /// DbContext POC, minimaliste : seulement les 5 entités du flux vente.
    ///
    /// [DbConfigurationType(typeof(SqlitePocDbConfiguration))] : EF6 charge la config
    /// au moment du DbContext ctor. Sans préchargement, on tombe sur DbConfiguration.DefaultConfiguration
    /// qui n'a pas de provider SQLite (default EF = SQL Server). Le constructeur de notre
    /// SqlitePocDbConfiguration enregistre alors System.Data.SQLite + System.Data.SQLite.EF6.
    /// </summary>
    [DbConfigurationType(typeof(SqlitePocDbConfiguration))]
    public class CaissePocDbContext : DbContext
    {
        /// <summary>
        /// contextOwnsConnection: true makes disposing the context also dispose the connection, so
        /// callers must not reuse the connection afterwards.
        /// </summary>
        public CaissePocDbContext(SQLiteConnection connection)
            : base(connection, contextOwnsConnection: true)
        {
            // Pas d'initializer sur la BD existante.
            System.Data.Entity.Database.SetInitializer<CaissePocDbContext>(null);
        }

        public DbSet<PocProduit>  Produits  { get; set; }
        public DbSet<PocJournal>  Journaux  { get; set; }
        public DbSet<PocVente>    Ventes    { get; set; }
        public DbSet<PocArticle>  Articles  { get; set; }
        public DbSet<PocPaiement> Paiements { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Pas de pluralisation des noms de tables.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // The convention is removed before the base call, so table names come only from the
            // [Table] attributes.
            base.OnModelCreating(modelBuilder);
        }
    }

    // Config QUE pour le POC.
    // Le constructeur enregistre System.Data.SQLite + System.Data.SQLite.EF6 auprès d'EF6.
    public class SqlitePocDbConfiguration : DbConfiguration
    {
        public SqlitePocDbConfiguration()
        {
            try
            {
                // Both invariant names are registered, so a connection reporting either provider
                // name resolves to the same factory.
                SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
                SetProviderFactory("System.Data.SQLite.EF6", SQLiteFactory.Instance);

                // The provider services are taken by reflection from a non-public static Instance
                // field. If the type or field is absent, nothing is registered and EF fails later
                // when it resolves provider services.
                var asmEf6 = typeof(System.Data.SQLite.EF6.SQLiteProviderFactory).Assembly;
                var providerServicesType = asmEf6.GetType("System.Data.SQLite.EF6.SQLiteProviderServices");
                if (providerServicesType != null)
                {
                    var instance = providerServicesType
                        .GetField("Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                        ?.GetValue(null);
                    // The pattern check skips registration when the field value is null or is not
                    // a DbProviderServices.
                    if (instance is System.Data.Entity.Core.Common.DbProviderServices providerServices)
                    {
                        SetProviderServices("System.Data.SQLite", providerServices);
                        SetProviderServices("System.Data.SQLite.EF6", providerServices);
                    }
                }
            }
            catch
            {
                // best-effort
            }
        }
    }
}
