/*
 * Saves menu items with their submenus and lists menu items with one entry per Name.
 */
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;

namespace Infra.Repositories;

public class MenuItemRepository : IMenuItemRepository
{
    protected readonly ModelContext _context;
    
    public MenuItemRepository(ModelContext context)
    {
        _context = context;
    }
    
    public async Task<MenuItem> Add(MenuItem menuItem)
    {
        _context.Entry(menuItem).State = EntityState.Added;
        // Submenu may be null. Each child that is present is marked Added, since setting one
        // entry's state does not reach its children.
        menuItem.Submenu?.ForEach(item=> _context.Entry(item).State = EntityState.Added);

        await _context.SaveChangesAsync();
        return menuItem;
    }

    public List<MenuItem> SelectAll()
    {
        var query = _context.MenuItem.AsNoTracking().ToList();
        var menus = new List<MenuItem>();

        foreach(var item in query)
        {
            // Keeps the first item read for each Name and drops later ones, so names A, B, A give
            // A, B.
            if(menus.Where(c=> c.Name == item.Name).ToList().Count== 0)
            {
                menus.Add(item);
            }
        }
        

        return menus;
    }
}
