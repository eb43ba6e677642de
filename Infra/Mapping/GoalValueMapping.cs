/*
 * Maps GoalValue, a value paired with a series label of up to 100 characters.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class GoalValueMapping : IEntityTypeConfiguration<GoalValue>
    {
        public void Configure(EntityTypeBuilder<GoalValue> builder)
        {
            builder.HasKey(c => c.Id);

            // SeriesValue is capped but left nullable.
            builder.Property(c => c.SeriesValue).HasMaxLength(100);
            builder.Property(c => c.Value);
        }
    }
}
