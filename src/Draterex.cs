namespace Draterex { }
