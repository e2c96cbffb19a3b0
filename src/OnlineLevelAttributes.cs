/// <summary>
/// Plain data record for one online level, filled through the constructor; OnlineLevelTab shows
/// name, author and rating and passes name, path and level_id on when playing.
/// </summary>
public class OnlineLevelAttributes {
    public string name;
    public string author;
    public float rating;
    public string path;
    public int cnt_score;
    public int level_id;
    public int level_creator_id;

    public OnlineLevelAttributes(string name, string author, float rating, string path, int cnt_score, int level_id, int level_creator_id)
    {
        this.name = name;
        this.author = author;
        this.rating = rating;
        this.path = path;
        this.cnt_score = cnt_score;
        this.level_id = level_id;
        this.level_creator_id = level_creator_id;
    }
}
