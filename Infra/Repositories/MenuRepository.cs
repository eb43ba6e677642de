/*
 * Saves a menu's new items. The menu row is marked Modified, so it is updated in place and must
 * already exist, while each entry in MenuItems is inserted. MenuItems must not be null.
 */
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;

namespace Infra.Repositories;

public class MenuRepository : IMenuRepository
{
    protected readonly ModelContext _context;
    
    public MenuRepository(ModelContext context)
    {
        _context = context;
    }
    
    public async Task<Menu> Add(Menu menu)
    {
        _context.Entry(menu).State = EntityState.Modified;
        foreach (var menuItem in menu.MenuItems)
        {
            _context.Entry(menuItem).State = EntityState.Added;
        }
        
        await _context.SaveChangesAsync();
        return menu;
    }
}
