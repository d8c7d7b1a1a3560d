using UnityEngine;
using Xunit;

public class LevelTests : Scene
{
    [Fact]
    public void TrappingTheTriangleWinsTheLevel()
    {
        Start("Lvl1");
        Do("2", "8");
        Assert.Equal("Lvl2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(2, PlayerPrefs.GetInt("Lvl1"));
    }
}
