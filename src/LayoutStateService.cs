/*
 * Holds shared layout state (site profile, titles, tenant name, web root path, menu entries, menu
 * display mode and zen mode) and raises a single OnChange event. Every setter compares, stores,
 * then notifies, so assigning the current value raises nothing. Subscribers must re-read the
 * properties, since the event does not say which property changed.
 */
using Oblalix.Web.Foundation.Models;

namespace Oblalix.Web.Foundation;

public class LayoutStateService
{
    private WebsiteProfileModel _websiteProfile;
    private string _appTitle;
    private string _currentTenantName;
    private string _webRootPath;
    private string _auxiliaryTitle;
    private IEnumerable<MenuInfoModel> _menuInfos;
    private bool _isZenMode;
    /// <summary>
    /// The menu mode starts at LeftSide; the other fields start at their defaults (null or false).
    /// </summary>
    private MenuDisplayMode _menuDisplayMode = MenuDisplayMode.LeftSide;

    /// <summary>
    /// Handlers run synchronously inside the setter that changed the value.
    /// </summary>
    public event Action OnChange;

    public WebsiteProfileModel WebsiteProfile
    {
        get => _websiteProfile;
        set
        {
            if (_websiteProfile != value)
            {
                _websiteProfile = value;
                NotifyStateChanged();
            }
        }
    }

    public string AppTitle
    {
        get => _appTitle;
        set
        {
            // Strings compare by value, so assigning an equal string raises no event.
            if (_appTitle != value)
            {
                _appTitle = value;
                NotifyStateChanged();
            }
        }
    }

    public string CurrentTenantName
    {
        get => _currentTenantName;
        set
        {
            if (_currentTenantName != value)
            {
                _currentTenantName = value;
                NotifyStateChanged();
            }
        }
    }

    public string WebRootPath
    {
        get => _webRootPath;
        set
        {
            if (_webRootPath != value)
            {
                _webRootPath = value;
                NotifyStateChanged();
            }
        }
    }

    public string AuxiliaryTitle
    {
        get => _auxiliaryTitle;
        set
        {
            if (_auxiliaryTitle != value)
            {
                _auxiliaryTitle = value;
                NotifyStateChanged();
            }
        }
    }

    public IEnumerable<MenuInfoModel> MenuInfos
    {
        get => _menuInfos;
        set
        {
            // This compares references: a new sequence with the same items still notifies, while
            // changing the existing collection in place does not.
            if (_menuInfos != value)
            {
                _menuInfos = value;
                NotifyStateChanged();
            }
        }
    }

    /// <summary>
    /// 菜单显示模式
    /// </summary>
    public MenuDisplayMode MenuDisplayMode
    {
        get => _menuDisplayMode;
        set
        {
            if (_menuDisplayMode != value)
            {
                _menuDisplayMode = value;
                NotifyStateChanged();
            }
        }
    }

    public bool IsZenMode
    {
        get => _isZenMode;
        set
        {
            if (_isZenMode != value)
            {
                _isZenMode = value;
                NotifyStateChanged();
            }
        }
    }

    /// <summary>
    /// With no subscribers, OnChange is null and the call is skipped.
    /// </summary>
    private void NotifyStateChanged() => OnChange?.Invoke();
}
