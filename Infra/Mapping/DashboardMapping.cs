/*
 * Configures Dashboard with a required name of up to 100 characters and optional capped text. It
 * links to one Company and holds Profiles and Presentations collections, with the keys inferred by
 * convention.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class DashboardMapping : IEntityTypeConfiguration<Dashboard>
    {
        public void Configure(EntityTypeBuilder<Dashboard> builder)
        {
            builder.HasKey(c => c.Id);
            builder.Property(c => c.Name).HasMaxLength(100).IsRequired();
            builder.Property(c => c.Description).HasMaxLength(400);
            // TemplateId is capped at 40 characters and left nullable.
            builder.Property(c => c.TemplateId).HasMaxLength(40);

            builder.HasOne(c => c.Company);
            builder.HasMany(c => c.Profiles);
            builder.HasMany(c => c.Presentations);
        }
    }
}
