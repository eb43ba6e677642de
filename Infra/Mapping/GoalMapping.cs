/*
 * Configures Goal with a required name, references to one Company and one Presentation, and
 * collections of validity periods, goal values and tags.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class GoalMapping : IEntityTypeConfiguration<Goal>
    {
        public void Configure(EntityTypeBuilder<Goal> builder)
        {
            builder.HasKey(c => c.Id);

            builder.HasOne(c => c.Company);
            builder.HasOne(c => c.Presentation);

            builder.Property(c => c.Name).HasMaxLength(200).IsRequired();
            builder.Property(c => c.Description).HasMaxLength(500);

            // None of the three collections names an inverse navigation, so EF Core adds the
            // foreign keys on the child tables by convention.
            builder.HasMany(c => c.ValidityPeriodValues);
            builder.HasMany(c => c.GoalValues);
            builder.HasMany(c => c.Tags);
        }
    }
}
