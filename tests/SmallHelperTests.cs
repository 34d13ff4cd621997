/*
 * Covers three small model helpers: LayoutStateService raises OnChange only when a value actually
 * changes, MediaServiceOptions normalises and resolves its base URL, and UploadFileResponseModel
 * recognises a picture by its extension or by its file name.
 */
using Oblalix.Web.Foundation.Models;

namespace Oblalix.Web.Foundation.Tests;

public class SmallHelperTests
{
    [Fact]
    public void Layout_state_notifies_once_per_real_change()
    {
        var state = new LayoutStateService();
        var changes = 0;
        state.OnChange += () => changes++;

        // A new instance already holds these three values, so assigning them raises no event.
        state.MenuDisplayMode = MenuDisplayMode.LeftSide;
        state.IsZenMode = false;
        state.AppTitle = null;
        Assert.Equal(0, changes);

        var menus = new List<MenuInfoModel>();
        var profile = new WebsiteProfileModel();
        Action[] setters =
        [
            () => state.WebsiteProfile = profile,
            () => state.AppTitle = "t",
            () => state.CurrentTenantName = "c",
            () => state.WebRootPath = "/w",
            () => state.AuxiliaryTitle = "a",
            () => state.MenuInfos = menus,
            () => state.MenuDisplayMode = MenuDisplayMode.Top,
            () => state.IsZenMode = true,
        ];
        // Each setter runs twice and only the first run changes the value, so eight setters bring
        // the count to 8.
        foreach (var set in setters)
        {
            var before = changes;
            set();
            set();
            Assert.Equal(before + 1, changes);
        }
        menus.Add(new MenuInfoModel());
        // The same list instance is assigned again after a mutation, and the count stays at 8, so
        // MenuInfos is compared by reference, not by contents.
        state.MenuInfos = menus;
        Assert.Equal(8, changes);
    }

    [Fact]
    public void Media_service_base_url_is_normalised()
    {
        // Whitespace alone becomes null. A bare host has /api/media-service appended after its
        // trailing slash is dropped, while a URL that already ends in that path, in any case, is
        // only trimmed and keeps its casing.
        Assert.Null(MediaServiceOptions.Normalize(" "));
        Assert.Equal("http://127.0.0.1:44391/api/media-service", MediaServiceOptions.Normalize("http://127.0.0.1:44391/"));
        Assert.Equal("http://h/API/Media-Service", MediaServiceOptions.Normalize(" http://h/API/Media-Service/ "));

        Assert.Equal(MediaServiceOptions.DefaultBaseUrl, new MediaServiceOptions().ResolveApiBaseUrl());
        // A null or empty BaseUrl falls back to DefaultBaseUrl.
        Assert.Equal(MediaServiceOptions.DefaultBaseUrl, new MediaServiceOptions { BaseUrl = "" }.ResolveApiBaseUrl());
        Assert.Equal("http://127.0.0.1:5000/api/media-service", new MediaServiceOptions { BaseUrl = "http://127.0.0.1:5000" }.ResolveApiBaseUrl());
    }

    [Fact]
    public void Picture_check_of_an_uploaded_file()
    {
        Assert.True(new UploadFileResponseModel { Extension = ".PNG" }.IsPicture());
        Assert.False(new UploadFileResponseModel { Extension = "png" }.IsPicture());
        // The extension check ignores case but needs the leading dot, and an explicit Extension
        // wins over the FileName.
        Assert.False(new UploadFileResponseModel { Extension = ".txt", FileName = "a.png" }.IsPicture());

        var fromName = new UploadFileResponseModel { FileName = "a.b.JPG" };
        Assert.True(fromName.IsPicture());
        // Without an Extension it is taken from the last dot of FileName, keeping its case, and
        // stored back in Extension.
        Assert.Equal(".JPG", fromName.Extension);

        var noDot = new UploadFileResponseModel { FileName = "readme" };
        Assert.False(noDot.IsPicture());
        // A name without a dot leaves Extension null.
        Assert.Null(noDot.Extension);
        Assert.False(new UploadFileResponseModel().IsPicture());
    }
}
