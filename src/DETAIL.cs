// The state tellodrone gives a block it has carried out: ACTIVE is the interpretor's stat 0, the block is done and
// the next one takes over.
public enum DETAIL { ACTIVE = 0 }
