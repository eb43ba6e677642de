/*
 * Maps Slideshow to its table: an Id key, Description and Nome required and capped at 200
 * characters, TemplateId optional and capped at 40, and links to a company, dashboards and
 * profiles.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class SlideshowMapping : IEntityTypeConfiguration<Slideshow>
    {
        public void Configure(EntityTypeBuilder<Slideshow> builder)
        {
            builder.HasKey(c => c.Id);

            builder.Property(c => c.Description).HasMaxLength(200).IsRequired();
            builder.Property(c => c.Nome).HasMaxLength(200).IsRequired();
            builder.Property(c => c.TemplateId).HasMaxLength(40);

            // These relationships name no inverse navigation or foreign key, so EF infers the keys
            // by convention.
            builder.HasOne(c => c.Company);
            builder.HasMany(c => c.Dashboards);
            builder.HasMany(c => c.Profiles);
        }
    }
}
