/*
 * Caches the asset and driver lists fetched through IAssetService, keyed by the drivers flag,
 * until a refresh is requested or Clear empties both at sign-out.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.ViewModels.Asset.Maps;

namespace TalsaTix.Fleet.Core.Data
{
    /// <summary>The fleet's assets and drivers as last fetched, shared by the overview list, the map and the pickers.</summary>
    public interface IFavouritesStore
    {
        Task<IReadOnlyList<FavouriteEntity>> GetAsync(bool drivers, bool refresh = false);
        void Clear();
    }

    public class FavouritesStore : IFavouritesStore
    {
        readonly IAssetService _assets;
        readonly Dictionary<bool, List<FavouriteEntity>> _cache = new Dictionary<bool, List<FavouriteEntity>>();

        public FavouritesStore(IAssetService assets) { _assets = assets; }

        public async Task<IReadOnlyList<FavouriteEntity>> GetAsync(bool drivers, bool refresh = false)
        {
            if (refresh || !_cache.TryGetValue(drivers, out var list))
                _cache[drivers] = list = await _assets.GetFavouritesAsync(drivers) ?? new List<FavouriteEntity>();
            return list;
        }

        public void Clear() => _cache.Clear();
    }
}
