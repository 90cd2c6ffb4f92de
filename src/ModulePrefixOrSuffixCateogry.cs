/// <summary>
/// Choice of Prefix or Suffix, with None = 0 as the default.
/// </summary>
public enum ModulePrefixOrSuffixCateogry {
    None,
    Prefix,
    Suffix
}
