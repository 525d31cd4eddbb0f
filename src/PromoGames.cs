/*
 * Parses promoted games from a JSON object with a "zones" map of game id lists and a "games" map
 * of game definitions. Each game is built once through gamesCache, which also preloads its icons,
 * and then shared between every zone that lists it. Callers pick a random game for a zone or look
 * games up in the popup zone; fromJSON has to run before getZone is used for a zone, because
 * reading a zone adds it to the dictionary.
 */
using System.Collections.Generic;

public class PromoGame : JSONSupport {
    public ApplicationPackage package;

    public string title;
    public string description;

    public string smallIcon;
    public string bigIcon;

    public string customId;
    
    public PromoGame() : base() {

    }

    /// <summary>
    /// Copies the Android package, iOS schema, iOS store id and Facebook link into a new package
    /// object.
    /// </summary>
    private ApplicationPackage readPackage(JSONObject obj) {
        ApplicationPackage package = new ApplicationPackage();
        package.androidPackage = obj.getString("androidPackage");
        package.iosSchema = obj.getString("iosSchema");
        package.iosAppStoreId = obj.getString("iosAppStoreId");
        package.fbLink = obj.getString("fbLink");
        return package;
    }

    public override void fromJSON(JSONObject obj) {
        title = obj.getString("title");
        description = obj.getString("description");

        // A localized description for the current language replaces the default one; other
        // languages fall back to "description".
        if (obj.hasKey("descriptionLocalized")) {
            JSONObject language_data = obj.getObject("descriptionLocalized");
            string selected_language = Translation.Instance.language;
            if (language_data.hasKey(selected_language)) {
                description = language_data.getString(selected_language);
            }
        }

        // The "_v2" image keys take priority over the plain keys, for both icons.
        if (obj.hasKey("image_v2")) {
            smallIcon = obj.getString("image_v2");
        } else {
            smallIcon = obj.getString("image");
        }

        if (obj.hasKey("bigImage_v2")) {
            bigIcon = obj.getString("bigImage_v2");
        } else {
            bigIcon = obj.getString("bigImage");
        }

        package = readPackage(obj.getObject("package"));
        customId = obj.getString("customId");
    }
}

public class PromoGames : JSONSupport {
    public const string ZoneRight = "right";
    public const string ZoneBottom = "bottom";
    public const string ZonePopup = "popup";

    /// <summary>
    /// Each zone id maps to its list of valid games, in the order the JSON lists them.
    /// </summary>
    private readonly Dictionary<string, List<PromoGame>> zoneGames = new Dictionary<string, List<PromoGame>>();
    /// <summary>
    /// Stores null for ids that are missing or invalid, so each id is parsed, and its images
    /// preloaded, at most once.
    /// </summary>
    private readonly Dictionary<string, PromoGame> gamesCache = new Dictionary<string, PromoGame>();
    public PromoGames() : base() {
    }

    /// <summary>
    /// Adds an empty list for an unknown zone and returns the stored list itself, so changes by the
    /// caller stay in the dictionary.
    /// </summary>
    public List<PromoGame> getZone(string zone_id) {
        if (!zoneGames.ContainsKey(zone_id)) {
            zoneGames.Add(zone_id, new List<PromoGame>());
        }
        return zoneGames[zone_id];
    }

    private static readonly string[] default_zones = new string[] { ZoneRight, ZoneBottom, ZonePopup };

    public PromoGame getPromo(string zone_id) {
        List<PromoGame> zone = getZone(zone_id);

        if (zone.Count == 0) {
            return null;
        }

        // Chooses a random game from the zone; an empty zone yields null.
        return URandom.getArrayRandomElement(zone);
    }

    /// <summary>
    /// Only the popup zone is searched, and the first game with a matching customId is returned.
    /// </summary>
    public PromoGame getGameByCustomId(string customId) {
        List<PromoGame> zone = getZone(ZonePopup);

        if (zone.Count == 0) {
            return null;
        }

        foreach (var promoGame in zone) {
            if (promoGame.customId == customId) {
                return promoGame;
            }
        }
        
        return null;
    }

    public List<PromoGame> getAllPromos() {
        return getZone(ZonePopup);
    }

    /// <summary>
    /// Both icon strings must be non-null; empty strings still pass.
    /// </summary>
    private bool isValidGame(PromoGame game) {
        if (game.bigIcon != null && game.smallIcon != null) {
            return true;
        }
        return false;
    }

    private void preloadImages(PromoGame game) {
        WebSprite.preloadImage(game.bigIcon);
        WebSprite.preloadImage(game.smallIcon);
    }

    private PromoGame getGame(string game_id, JSONObject games) {
        if (!gamesCache.ContainsKey(game_id)) {
            
            if (games.hasKey(game_id)) {
                JSONObject json_game = games.getObject(game_id);
                PromoGame game = JSONObject.read<PromoGame>(json_game);
                
                // Images are preloaded only for valid games, once, when the game is first cached.
                if (isValidGame(game)) {
                    preloadImages(game);
                    gamesCache.Add(game_id, game);
                } else {
                    gamesCache.Add(game_id, null);
                }

            } else {
                gamesCache.Add(game_id, null);
            }
        }

        return gamesCache[game_id];
    }

    private void readZone(string zone_id, List<string> games_ids, JSONObject games) {
        List<PromoGame> zone_games = new List<PromoGame>();
        // Unknown or invalid ids are dropped, and the order of the remaining games is kept.
        foreach (string game_id in games_ids) {
            PromoGame game = getGame(game_id, games);
            if (game != null) {
                zone_games.Add(game);
            }
        }
        // Dictionary.Add throws if the zone already exists, for example after getZone has already
        // created it or after fromJSON has run twice.
        zoneGames.Add(zone_id, zone_games);
    }

    /// <summary>
    /// Only the right, bottom and popup zones are read. If either map is missing, nothing is loaded
    /// and every zone later comes back empty.
    /// </summary>
    public override void fromJSON(JSONObject obj) {
        JSONObject zones = obj.getObject("zones");
        JSONObject games = obj.getObject("games");

        if (zones != null && games != null) {
            foreach (string zone_id in default_zones) {
                if (zones.hasKey(zone_id)) {
                    List<string> json_zone_games = JSONArray.readString(zones.getArray(zone_id));
                    readZone(zone_id, json_zone_games, games);
                }
            }
        }
    }
}
