/*
 * Maps GoalTag, which links a goal to one Tag through a convention foreign key.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class GoalTagMapping : IEntityTypeConfiguration<GoalTag>
    {
        public void Configure(EntityTypeBuilder<GoalTag> builder)
        {
            builder.HasKey(c => c.Id);
            builder.HasOne(c => c.Tag);
        }
    }
}
