using System;
using System.Data.Entity;
using Telrilor.BusinessLogic.Abstractions;
using Telrilor.Models;

namespace Telrilor.BusinessLogic.Services
{
    /// <summary>Créances clients (ventes à crédit). state 0 en cours, 2 annulée.</summary>
    public class CreanceService
    {
        private readonly DbContext _db;
        private readonly ICurrentUser _user;

        public CreanceService(DbContext db, ICurrentUser user) { _db = db; _user = user; }

        /// <summary>Ajoute (sans enregistrer) une créance du client pour le montant dû.</summary>
        public CREANCE Creer(int clientId, decimal montant)
        {
            var c = new CREANCE { FK_CLIENT = clientId, montant = montant, reste = montant, state = 0, date_create = DateTime.Now, user_create = _user.Name };
            _db.Set<CREANCE>().Add(c);
            return c;
        }

        /// <summary>Diminue la créance (retour ou annulation) ; annulée quand plus rien n'est dû.</summary>
        public void Reduire(int creanceId, decimal montant)
        {
            var c = _db.Set<CREANCE>().Find(creanceId);
            if (c == null || montant <= 0) return;
            c.montant = Math.Max(0m, c.montant - montant);
            c.reste = Math.Max(0m, c.reste - montant);
            if (c.montant == 0m) c.state = 2;
        }
    }
}
