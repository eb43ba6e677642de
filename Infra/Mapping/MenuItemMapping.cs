/*
 * Configures MenuItem with a required name, icon and order, optional controller and URL capped in
 * length, and a Submenu collection.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System.Linq;

namespace Infra.Mapping
{
    public class MenuItemMapping : IEntityTypeConfiguration<MenuItem>
    {
        public void Configure(EntityTypeBuilder<MenuItem> builder)
        {
            builder.HasKey(c => c.Id);

            builder.Property(c => c.Name).HasMaxLength(254).IsRequired();
            builder.Property(c => c.Controller).HasMaxLength(50);
            builder.Property(c => c.Icon).HasMaxLength(254).IsRequired();
            // Order is required, so every menu item must be saved with a position value.
            builder.Property(c => c.Order).IsRequired();
            builder.Property(c => c.URL).HasMaxLength(254);

            // No inverse navigation is named for Submenu, so EF Core infers its foreign key by
            // convention.
            builder.HasMany(c => c.Submenu);
        }
    }
}
