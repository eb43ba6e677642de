/*
 * Maps GoalValidityPeriodValue, a value tied to a start and end date, using convention column
 * types.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class GoalValidityPeriodValueMapping : IEntityTypeConfiguration<GoalValidityPeriodValue>
    {
        public void Configure(EntityTypeBuilder<GoalValidityPeriodValue> builder)
        {
            builder.HasKey(c => c.Id);

            // No rule here keeps StartDate before EndDate, so any such check must happen
            // elsewhere.
            builder.Property(c => c.StartDate);
            builder.Property(c => c.EndDate);
            builder.Property(c => c.Value);
        }
    }
}
