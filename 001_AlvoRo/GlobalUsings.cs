// Joins the earlier-version files that fill gaps of the main version: GALRALIX.Utils (SpriteHolder, ObjectPool,
// DropManager), DS.UI.ScrollMap and DS.UI.SwitchMenuScroll are used by simple name in AlvoRo.Client and AlvoRo.BusinessLogic.
global using GALRALIX.Utils;
global using ScrollMap = DS.UI.ScrollMap;
global using SwitchMenuScroll = DS.UI.SwitchMenuScroll;
