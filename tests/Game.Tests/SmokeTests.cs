using Xunit;
public class SmokeTests { [Fact] public void Builds() { Assert.Equal(0, Program.Main(new string[0])); } }
