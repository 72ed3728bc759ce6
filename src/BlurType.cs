/// <summary>
/// Kinds of Gaussian blur, named StandardGauss and SgxGauss.
/// </summary>
public enum BlurType { StandardGauss, SgxGauss }
