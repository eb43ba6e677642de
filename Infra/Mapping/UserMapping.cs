/*
 * Configures User's table: an Id key, required login, contact, password and status columns with
 * length caps, optional session and company-list fields, and a link to the user's Profile.
 * ModelContext applies it explicitly before its assembly scan.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class UserMapping : IEntityTypeConfiguration<User>
    {
        public void Configure(EntityTypeBuilder<User> builder)
        {
            builder.HasKey(c => c.Id);

            // IsRequired makes each of these columns NOT NULL, so saving a null into any of them
            // fails.
            builder.Property(c => c.IsChangePassword).IsRequired();
            builder.Property(c => c.UserName).HasMaxLength(254).IsRequired();
            builder.Property(c => c.Email).IsRequired().HasMaxLength(254);
            builder.Property(c => c.Name).HasMaxLength(100).IsRequired();
            builder.Property(c => c.KeySession).HasMaxLength(100);
            builder.Property(c => c.ListIdCompany).HasMaxLength(200);
            builder.Property(c => c.Password).HasMaxLength(200).IsRequired();
            builder.Property(c => c.PasswordExpirationTime).IsRequired();
            builder.Property(c => c.BlockPasswordRepeat).IsRequired();
            // Avatar, LifelongAccess and AccessDeadline have no facets, so their nullability and
            // column types follow EF conventions.
            builder.Property(c => c.Avatar);
            builder.Property(c => c.Status).IsRequired();
            builder.Property(c => c.WmsUser).HasMaxLength(255);
            builder.Property(c => c.LifelongAccess);
            builder.Property(c => c.AccessDeadline);

            builder.HasOne(c => c.Profile);
        }
    }
}
