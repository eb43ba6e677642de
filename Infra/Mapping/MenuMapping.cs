/*
 * Maps Menu with an Id key and a MenuItems collection linked by a convention foreign key.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class MenuMapping : IEntityTypeConfiguration<Menu>
    {
        public void Configure(EntityTypeBuilder<Menu> builder)
        {
            builder.HasKey(c => c.Id);

            builder.HasMany(c => c.MenuItems);
        }
    }
}
