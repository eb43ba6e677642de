/*
 * Maps LinkChangePassword with a link of up to 254 characters, its generation date, an accessed
 * flag and its access date.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class LinkChangePasswordMapping : IEntityTypeConfiguration<LinkChangePassword>
    {
        public void Configure(EntityTypeBuilder<LinkChangePassword> builder)
        {
            builder.HasKey(c => c.Id);
            builder.Property(c => c.Link).HasMaxLength(254);
            builder.Property(c=>c.GenerationDate);
            // Acessed and AccessDate take their nullability from their CLR types.
            builder.Property(c=>c.Acessed);
            builder.Property(c=>c.AccessDate);
        }
    }
}
