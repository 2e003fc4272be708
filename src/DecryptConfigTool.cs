/*
 * Editor-side exporter that turns plain-text config assets into encrypted files.
 * SaveCurrentConfigToPath maps an enum case to a Resources path and loads that TextAsset. It
 * encrypts non-empty text with DesDecryptTool's default key, logs it, and writes it through
 * SaveLoadManager under Application.dataPath + /Resources/Config/ using the enum's name. SaveAll
 * runs the export case by case.
 */
using UnityEngine;

public class DecryptConfigTool:MonoBehaviour
{
    private string _itemLoadPath = "Config/Item_Config";

    private string _unibillProLoadPath = "Config/UnibillProduct_Config";
    private string _kYProLoadPath = "Config/KYProduct_Config";
    private string _yYProLoadPath = "Config/YYProduct_Config";
    private string _uUProLoadPath = "Config/UUProduct_Config";
    private string _sTPro_WoLoadPath = "Config/STProduct_Wo_Config";
    private string _sTPro_AndGameLoadPath = "Config/STProduct_AndGame_Config";
    private string _sTPro_EGameLoadPath = "Config/STProduct_EGame_Config";
    private string _sTPro_CTELoadPath = "Config/STProduct_CTE_Config";
    private string _sTPro_XIAOMILoadPath = "Config/STProduct_XiaoMi_Config";

    /// <summary>
    /// 编辑器模式调用
    /// </summary>
    public void SaveCurrentConfigToPath(SaveConfigEnum _configEnum)
    {
        // The output name comes from the enum's name, so ItemConfig writes ItemConfig.txt, which
        // is a separate file from the source asset Item_Config in the same folder.
        string _dir = Application.dataPath + "/Resources/Config/";
        string _filePath = _dir + _configEnum.ToString()+ ".txt";
        string _path = string.Empty;
        switch (_configEnum)
        {
            case SaveConfigEnum.ItemConfig:
                _path = _itemLoadPath;
                break;
            case SaveConfigEnum.UnibillProductConfig:
                _path = _unibillProLoadPath;
                break;
            case SaveConfigEnum.KYProductConfig:
                _path = _kYProLoadPath;
                break;
            case SaveConfigEnum.YYProductConfig:
                _path = _yYProLoadPath;
                break;
            case SaveConfigEnum.UUProductConfig:
                _path = _uUProLoadPath;
                break;
            case SaveConfigEnum.STProduct_WoConfig:
                _path = _sTPro_WoLoadPath;
                break;
            case SaveConfigEnum.STProduct_AndGameConfig:
                _path = _sTPro_AndGameLoadPath;
                break;
            case SaveConfigEnum.STProduct_EGameConfig:
                _path = _sTPro_EGameLoadPath;
                break;
            case SaveConfigEnum.STProduct_CTEConfig:
                _path = _sTPro_CTELoadPath;
                break;
            case SaveConfigEnum.STProduct_XiaoMiConfig:
                _path = _sTPro_XIAOMILoadPath;
                break;
        }
        // Resources.Load returns null for a missing path, and the as-cast gives null for a
        // non-text asset; either way, reading text on the next line throws.
        TextAsset _ta = Resources.Load(_path) as TextAsset;
        
        string _Str = _ta.text;
        // Empty text is written as it is. A failed encryption comes back from the one-argument
        // DesEncrypt as an empty string, and that empty string is still saved.
        if (_Str != string.Empty)
        {
            _Str = DesDecryptTool.DesEncrypt(_Str);
        }
        UnityEngine.Debug.Log(_configEnum.ToString() + " : " + _Str);

        SaveLoadManager.SaveResourcesString(_Str, _filePath);
    }

    public void SaveAll()
    {
        // The calls run in sequence with no catch, so an exception in one export stops the
        // remaining ones.
        SaveCurrentConfigToPath(SaveConfigEnum.ItemConfig);
        SaveCurrentConfigToPath(SaveConfigEnum.UnibillProductConfig);
        SaveCurrentConfigToPath(SaveConfigEnum.KYProductConfig);
        SaveCurrentConfigToPath(SaveConfigEnum.YYProductConfig);
        SaveCurrentConfigToPath(SaveConfigEnum.UUProductConfig);
        SaveCurrentConfigToPath(SaveConfigEnum.STProduct_WoConfig);
        SaveCurrentConfigToPath(SaveConfigEnum.STProduct_AndGameConfig);
        SaveCurrentConfigToPath(SaveConfigEnum.STProduct_EGameConfig);
        SaveCurrentConfigToPath(SaveConfigEnum.STProduct_CTEConfig);
    }
}
