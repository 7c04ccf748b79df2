/*
 * Sets up Entity Framework migrations for ApplicationDbContext with automatic migrations turned
 * off and an empty seed step.
 */
using ClinicInTheClouds.Models;
using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace ClinicInTheClouds.Migrations
{
    internal sealed class Configuration : DbMigrationsConfiguration<ApplicationDbContext>
    {
        public Configuration()
        {
            // Schema changes must come from explicit migration classes.
            AutomaticMigrationsEnabled = false;
        }
        protected override void Seed(ApplicationDbContext context)
        {
        }
    }
}
